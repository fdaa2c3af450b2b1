/*
 * Every frame, moves the object toward (0, 0), or toward (0, -10) when bOut is set, keeping its z
 * and moving at speed units per second.
 */
using UnityEngine;


public class CameraSwitch : MonoBehaviour {
    #region 变量

    #region 控制变量

    public float speed = 10;

    public bool bOut;

    #endregion 控制变量

    #endregion 变量

    #region 正常
    void Start() {


    }

    // Update is called once per frame
    void Update() {

        Vector3 pos = transform.position;
        Vector3 tarPos = new Vector3(0, 0, pos.z);
        if (bOut) {
            tarPos = new Vector3(0, -10, pos.z);
        }

        Vector3 dis = tarPos - pos;

        Vector3 mov = dis.normalized * Time.deltaTime * speed;
        // Stops the step from passing the target, so the last frame lands exactly on it.
        if (mov.magnitude > dis.magnitude) {
            mov = dis;
        }
        transform.position += mov;

    }








    #endregion 正常
}
