/*
 * Drives a compass dial for the panorama viewer. Each frame it sizes and rotates a progress ring
 * to show the active camera's field of view and heading. A mouse click inside the dial sets a
 * manual yaw on the active sphere mesh and gyro mesh. Two parallel paths exist, one for the file
 * camera and meshes and one for the stream camera and meshes, chosen by which camera object is
 * active in the hierarchy. For files, the reference heading comes from photo metadata read in
 * InitProgressDirection. For streams, it comes from MultiFisheyePlayer.mDirectionAngleValue each
 * frame, and a negative value hides the pointer.
 */
using UnityEngine;
using System;
using System.Globalization;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HardwareInterface;
using System.Runtime.InteropServices;
using HardwareInterface.PIPlayer;

public class CompassInfo : MonoBehaviour
{

    public CameraFovController mFileCamera;
    public CameraFovController mStreamCamera;
    public GyroSphere mFileCompassMesh;
    public SphereController mFileMesh;
    public GyroSphere mStreamCompassMesh;
    public SphereController mStreamMesh;
    public Camera mUICamera;
    public GameObject mPointerObj;
    public Image mProgress;

    //计算点击目标和初始设定的朝向夹角
    private float mOffsetAngle;
    //初始的设定的朝向值
    private float mDirectionAngle;
    //进度圈初始偏转值
    private float mInitlocalEulerAnglesZ;
    //变形后的缩放库朝向值
    private float mAngle;
    //点击的坐标和UI中心的原点（Image锚点）
    Vector2 outVec;
    //目标向量
    private Vector3 mVectTarget;
    /// <summary>
    /// Fixed reference pointing up the dial's local Y axis; click positions are measured against
    /// it, so only its direction matters, not its length of 50.
    /// </summary>
    private Vector3 mVectFrom = new Vector3(0f, 50f, 0); // 指向Y轴
    //点击的目标向量和初始Y轴之间的角度  
    private float mTargetAngle;
    //图中朝向和Y轴的夹角
    public float mMeshAngle;

    /// <summary>
    /// Assigned in Awake, so it stays null until an instance has woken and then refers to the last
    /// instance to wake.
    /// </summary>
    public static CompassInfo mInstace;

    void Awake()
    {
        mInstace = this;
    }

    void Start()
    {

    }
    public void OnEnable()
    {
        // Re-reads the heading each time the object is enabled, so re-enabling the dial after a
        // new photo is loaded picks up that photo's metadata.
        InitProgressDirection();
    }

    //初始化进度圈朝向
    public void InitProgressDirection()
    {
        // When the object is inactive in the hierarchy nothing changes, and mDirectionAngle and
        // the pointer keep their previous state.
        if (this.gameObject.activeInHierarchy)
        {
            // Only photos supply a heading here; any other player type hides the pointer and uses
            // 0, which the click handling in Update treats as no offset.
            if (PiPlayerService.mInstance.GetPlayerType() == PiPlayerService.PlayerFileType.TYPE_PHOTO) {
                string tPlayerFileUrl = PiPlayerService.mInstance.mPlayerFileUrl;
                // The heading comes back as a pointer to native ANSI text; a null or empty string
                // means the file has no heading.
                string tHeading = Marshal.PtrToStringAnsi(PiFileInfo.getHeading(tPlayerFileUrl));
                if (!tHeading.IsNullOrEmpty())
                {
                    mPointerObj.SetActive(true);
                    // Parsed with the invariant culture so a decimal point reads the same on every
                    // locale; non-numeric text makes Convert.ToSingle throw a FormatException.
                    mDirectionAngle = Convert.ToSingle(Marshal.PtrToStringAnsi(PiFileInfo.getHeading(tPlayerFileUrl)), CultureInfo.InvariantCulture);
                }
                else {
                    mPointerObj.SetActive(false);
                    mDirectionAngle = 0;
                }
            } else {
                mPointerObj.SetActive(false);
                mDirectionAngle = 0;
            }
        }
    }
    /// <summary>
    /// 计算出两个向量之间的夹角
    /// x范围：[0，180]
    /// </summary>
    private float GetAngle_360(Vector3 from_, Vector3 to_)
    {
        // The sign of the cross product's z tells which side of from_ the target lies on. With
        // from_ = (0,50,0), a target of (-50,0,0) gives z = 2500 and returns 90. A target of
        // (50,0,0) gives z = -2500 and returns 360 - 90 = 270. The result therefore spans [0,
        // 360).
        Vector3 norTarget = Vector3.Cross(from_, to_); //判断两个向量的关系：顺时针还是逆时针
        if (norTarget.z >= 0)
        {
            //────────　顺时针：[0，180]
            return Vector3.Angle(from_, to_);
        }
        else
        {
            //───────── 逆时针：[180，360]
            return 360 - Vector3.Angle(from_, to_);
        }
    }

    // Update is called once per frame
    void Update()
    {
        //当鼠标点击了UI感兴趣区域，  才开始取位
        if (RectTransformUtility.RectangleContainsScreenPoint(this.GetComponent<RectTransform>(), Input.mousePosition, mUICamera)
           && RectTransformUtility.ScreenPointToLocalPointInRectangle(this.GetComponent<RectTransform>(), Input.mousePosition, mUICamera, out outVec)
           && Input.GetMouseButtonDown(0))
        {
            //得到目标向量
            mVectTarget = outVec;
            //判断targect和from之间的夹角
            mTargetAngle = GetAngle_360(mVectFrom, mVectTarget);
            // Folds the angle into (-180, 180]: a click to the right of centre (270) becomes -90,
            // while a click to the left (90) stays 90.
            if (mTargetAngle > 180)
                mTargetAngle -= 360;
            // A zero heading counts as none, so the angle stays relative to the dial's up
            // direction; otherwise the heading is added, e.g. -90 with heading 30 gives -60.
            if (mDirectionAngle != 0)
            {
                mTargetAngle += mDirectionAngle; //mMeshAngle=mDirectionAngle 和 mTargetAngle坐标系一致
            }
            //扭转
            if (MonoSingleton<AppMain>.Instance.mHorizontalFlip)
            {
                // The sign is flipped after the heading is added, so a mirrored display turns the
                // yaw the opposite way.
                mTargetAngle = -mTargetAngle;
            }
            Debug.Log("mTargetAngle:" + mTargetAngle);
            //设置左边流畅界面针对gyroScope设置角度
            if (mFileCamera.gameObject.activeInHierarchy)
            {
                // The file meshes take priority; the stream meshes only receive the yaw when the
                // file camera is inactive.
                mFileMesh.mManualTotalYaw = mTargetAngle;
                mFileCompassMesh.mManualTotalYaw = mTargetAngle;
            }
            else if (mStreamCamera.gameObject.activeInHierarchy)
            {
                mStreamMesh.mManualTotalYaw = mTargetAngle;
                mStreamCompassMesh.mManualTotalYaw = mTargetAngle;
            }
        }

        if (mFileCamera.gameObject.activeInHierarchy)
        {
            //实时检测视角大小
            mOffsetAngle = mFileCamera.ReturnViewAngle();
            // The ring fill is the view angle as a fraction of a full turn, e.g. a 90 degree view
            // gives 0.25.
            mProgress.fillAmount = mOffsetAngle / 360;
            // Rotates the ring by half the view angle minus the heading, e.g. a 90 degree view
            // with heading 30 gives 15 degrees.
            mProgress.transform.localEulerAngles = new Vector3(0, 0, mOffsetAngle / 2 - mDirectionAngle);
            // Read back as the base for the mesh heading added below; Unity reports it normalised
            // to [0, 360), so 45 - 60 = -15 comes back as 345.
            mInitlocalEulerAnglesZ = mProgress.transform.localEulerAngles.z;
            //小方向盘实时检测视角朝向角度
            if (MonoSingleton<AppMain>.Instance.mEnablePatrol)
            {
                // Patrol mode advances the heading by mPatrolAngle each frame and resets to 0 once
                // the sum would pass 360, e.g. 355 + 10 gives 0 rather than 5.
                mMeshAngle = mMeshAngle + MonoSingleton<AppMain>.Instance.mPatrolAngle > 360 ? 0 : mMeshAngle + MonoSingleton<AppMain>.Instance.mPatrolAngle;
            }
            else if (mFileMesh.transform.localEulerAngles.y < 90.5 && mFileMesh.transform.localEulerAngles.y > 89.5)
            {
                // When the mesh's Y euler angle is within half a degree of 90, X is taken into
                // account: a positive X gives 0, otherwise the heading is Y minus X.
                if (mFileMesh.transform.localEulerAngles.x > 0)
                {
                    mMeshAngle = 0;
                }
                else
                {
                    mMeshAngle = mFileMesh.transform.localEulerAngles.y - mFileMesh.transform.localEulerAngles.x;
                }
            }
            else if (mFileMesh.transform.localEulerAngles.y < 270.5 && mFileMesh.transform.localEulerAngles.y > 269.5)
            {
                // Near a Y of 270, X is folded in the other way: subtracted when above 180, added
                // otherwise.
                if (mFileMesh.transform.localEulerAngles.x > 180)
                {
                    mMeshAngle = mFileMesh.transform.localEulerAngles.y - mFileMesh.transform.localEulerAngles.x;
                }
                else
                {
                    mMeshAngle = mFileMesh.transform.localEulerAngles.y + mFileMesh.transform.localEulerAngles.x;
                }
            }
            else
            {
                // Outside those two narrow bands the heading is just the mesh's Y euler angle.
                mMeshAngle = mFileMesh.transform.localEulerAngles.y;
            }
            //根据变形处理方向盘当前朝向
            if (MonoSingleton<AppMain>.Instance.mHorizontalFlip)
            {
                // Under horizontal flip the heading is subtracted rather than added; subtracting
                // mMeshAngle - 360 adds a full turn, e.g. base 15 and heading 40 give 335 instead
                // of 55.
                mAngle = mMeshAngle - 360;
                mProgress.transform.localEulerAngles = new Vector3(0, 0, mInitlocalEulerAnglesZ - mAngle);
            }
            else
            {
                mProgress.transform.localEulerAngles = new Vector3(0, 0, mInitlocalEulerAnglesZ + mMeshAngle);
            }
        }
        if (mStreamCamera.gameObject.activeInHierarchy)
        {
            //实时检测视角大小
            mOffsetAngle = mStreamCamera.ReturnViewAngle();
            mProgress.fillAmount = mOffsetAngle / 360;
            // For streams the heading is re-read every frame; LiveInfoView writes -1 into this
            // value when no valid direction is available.
            mDirectionAngle = MultiFisheyePlayer.mDirectionAngleValue;
            // A negative heading only hides the pointer; the ring rotation below still uses the
            // value as it is.
            if (mDirectionAngle >= 0)
            {
                mPointerObj.SetActive(true);
            }
            else
            {
                mPointerObj.SetActive(false);
            }
            // Mirrors the file branch from here on; both branches write mProgress, so if both
            // cameras were active the stream branch's values would be the ones left on screen.
            mProgress.transform.localEulerAngles = new Vector3(0, 0, mOffsetAngle / 2 - mDirectionAngle);
            mInitlocalEulerAnglesZ = mProgress.transform.localEulerAngles.z;

            //小方向盘实时检测视角朝向角度
            if (MonoSingleton<AppMain>.Instance.mEnablePatrol)
            {
                mMeshAngle = mMeshAngle + MonoSingleton<AppMain>.Instance.mPatrolAngle > 360 ? 0 : mMeshAngle + MonoSingleton<AppMain>.Instance.mPatrolAngle;
            }
            else if (mStreamMesh.transform.localEulerAngles.y < 90.5 && mStreamMesh.transform.localEulerAngles.y > 89.5)
            {
                if (mStreamMesh.transform.localEulerAngles.x > 0)
                {
                    mMeshAngle = 0;
                }
                else
                {
                    mMeshAngle = mStreamMesh.transform.localEulerAngles.y - mStreamMesh.transform.localEulerAngles.x;
                }
            }
            else if (mStreamMesh.transform.localEulerAngles.y < 270.5 && mStreamMesh.transform.localEulerAngles.y > 269.5)
            {
                if (mStreamMesh.transform.localEulerAngles.x > 180)
                {
                    mMeshAngle = mStreamMesh.transform.localEulerAngles.y - mStreamMesh.transform.localEulerAngles.x;
                }
                else
                {
                    mMeshAngle = mStreamMesh.transform.localEulerAngles.y + mStreamMesh.transform.localEulerAngles.x;
                }
            }
            else
            {
                mMeshAngle = mStreamMesh.transform.localEulerAngles.y;
            }
            //根据变形处理方向盘当前朝向
            if (MonoSingleton<AppMain>.Instance.mHorizontalFlip)
            {
                mAngle = mMeshAngle - 360;
                mProgress.transform.localEulerAngles = new Vector3(0, 0, mInitlocalEulerAnglesZ - mAngle);
            }
            else
            {
                mProgress.transform.localEulerAngles = new Vector3(0, 0, mInitlocalEulerAnglesZ + mMeshAngle);
            }
        }
    }
}
