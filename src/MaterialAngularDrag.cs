/*
 * When something collides, saves its rigidbody's angular drag and replaces it. targetAngularDrag
 * is used if positive, otherwise the value for materialName from a table that holds only mud at
 * 20. On exit the saved drag is restored. On objects tagged Floor it also tracks ball contact in
 * ifOnFloor, which Ball reads and clears.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialAngularDrag : MonoBehaviour {
    private Dictionary<string, float> materialDic = new Dictionary<string, float>();
    public string materialName;
    public float targetAngularDrag = -1;
    public bool ifOnFloor;
    private Dictionary<Rigidbody, float> initAngularDrag = new Dictionary<Rigidbody, float>();

    void Start() {
        materialDic["mud"] = 20;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnCollisionEnter(Collision col)
    {
        Rigidbody rigidbody = col.gameObject.rigidbody;
        if (gameObject.tag == "Floor" && col.gameObject.tag == "Ball")
        {
            Debug.Log(" ball touch floor");
            ifOnFloor = true;
        }

        if (rigidbody)
        {
            // The saved drag is overwritten on every enter. If neither rule applies, the drag is
            // left as it was.
            initAngularDrag[rigidbody] = rigidbody.angularDrag;
            if (targetAngularDrag > 0)
            {
                rigidbody.angularDrag = targetAngularDrag;
            }
            else if (materialDic.ContainsKey(materialName))
            {
                rigidbody.angularDrag = materialDic[materialName];
            }
        }
    }

    void OnCollisionExit(Collision col)
    {
        Rigidbody rigidbody = col.gameObject.rigidbody;
        // Restores only rigidbodies that went through OnCollisionEnter here.
        if (rigidbody && initAngularDrag.ContainsKey(rigidbody))
        {
            rigidbody.angularDrag = initAngularDrag[rigidbody];
        }
        if (gameObject.tag == "Floor" && col.gameObject.tag == "Ball"){
            ifOnFloor = false;
        }
    }

    public bool GetIfOnFloor(){
        return ifOnFloor;
    }

    public void SetIfOnFloor(bool flag){
        ifOnFloor = flag;
    }
}
