/*
 * Keeps the main camera's pose and reacts to the block field. Initialize records the starting
 * local position and angles, stores the shared BlockField grid and sets the LOW pose. CameraAction
 * then reads the grid to pick a STEP, runs the transition coroutine when the step changed, and
 * reapplies the pose. ShakeCam jitters the camera's X angle for about half a second and then
 * restores it. Initialize must run before CameraAction, because the grid is only set there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class MainCameraCtrl : MonoBehaviour {

    public Camera CurrCam;

    public Blur Blur;
    public ColorEffect ColorEff;

    public int CameraBackHeight = 30;
    /// <summary>
    /// Shared grid indexed [column, row] and assigned in Initialize; the checks below read it but
    /// never change it.
    /// </summary>
    BlockField[,] field;
    int width;
    int height;

    /// <summary>
    /// Inclusive row band scanned for the MIDIUM step, rows 6 through 13.
    /// </summary>
    const int MIDDLE_TOP = 13;
    const int MIDDLE_BOTTOM = 6;

    Vector3 originPos;
    Vector3 originAngle;


    //카메라의 Y
    [Header("카메라의 Y 높이값")]
    public float CamY;
    //카메라의 X Angle
    [Header("카메라의 X 각도")]
    public float XAngle;
    //카메라의 Orthographic Size
    [Header("카메라의 Otho Size 값")]
    public float OrthoSize;
    [Header("공격받을때 카메라의 흔들림 양")]
    public float ShakeVal;

    public bool IsZoomIn { get; private set; }

    public enum STEP
    {
        LOW = 0,
        MIDIUM,
        TOP,
        NONE
    }

    public STEP CamStep { get; private set; }

    public void Initialize( int w , int h , BlockField[,] f )
    {
        originPos = transform.localPosition;
        originAngle = transform.localEulerAngles;

        width = w;
        height = h;
        field = f;
        InitPosAndSize();
    }

    public void ShakeCam()
    {
        // Stops a running shake first so two coroutines never write the angle at the same time;
        // both calls use the string form because a coroutine started by name can only be stopped
        // by name.
        StopCoroutine( "Shake" );
        StartCoroutine( "Shake" );
    }
    

    IEnumerator Shake()
    {
        Vector3 origin = new Vector3( XAngle, originAngle.y, originAngle.z );
        Vector3 shakeAngle = origin;
        yield return new WaitForSeconds( .1f );
        float time = .5f;
        float tick = 0;
        float checkerTick = 0;
        float shakeVal = ShakeVal;
        // range is half of shakeVal, so each kick lands between 0.5 and 1.5 times shakeVal; with
        // ShakeVal 2 the first kick is 1 to 3 degrees.
        float range = shakeVal - ( shakeVal * .5f );
        bool reverse = false;
        while( tick < time )
        {
            // A kick fires every 0.04 seconds, switching side and shrinking by 20 percent each
            // time, so ShakeVal 2 drops to 1.6, then 1.28, across roughly a dozen kicks.
            if( checkerTick >= .04f )
            {
                shakeAngle.x = ( reverse ) ? origin.x + Random.Range( shakeVal - range , shakeVal + range ) : origin.x - Random.Range( shakeVal - range , shakeVal + range );
                CurrCam.transform.localEulerAngles = shakeAngle;
                reverse = !reverse;
                checkerTick = 0f;
                shakeVal *= .8f;
                range = shakeVal - ( shakeVal * .5f );
            }
            checkerTick += Time.deltaTime;
            tick += Time.deltaTime;
            yield return null;
        }
        // Snaps back to the configured angle so the last random kick never stays on the camera.
        CurrCam.transform.localEulerAngles = new Vector3( XAngle, originAngle.y, originAngle.z );
    }


    void InitPosAndSize()
    {
        Zoom( STEP.LOW );
    }

    public void Zoom( STEP step )
    {
        CamStep = step;
        // The pose comes from CamY, XAngle and OrthoSize plus the recorded origin, whatever step
        // is passed; only CamStep records the step.
        CurrCam.transform.position = new Vector3( originPos.x , CamY , originPos.z );
        CurrCam.transform.localEulerAngles = new Vector3( XAngle , originAngle.y , originAngle.z );
        CurrCam.orthographicSize = OrthoSize;

        IngameManager.Instance.DeadLine.SetActive( true );
    }

    STEP CheckCameraStep()
    {
        // 뒤쪽 벽에 닿은 블록이 하나라도 있는지 체크 
        for( int i = 0 ; i<width ; ++i )
        {
            // Any block in row CameraBackHeight outranks the middle band, so TOP is returned
            // before the band is scanned; CameraBackHeight must be below the grid height.
            if( !field[i , CameraBackHeight].IsEmpty )
            {
                return STEP.TOP;
            }
        }
        // 중간에 블록 있는지 체크
        for( int i=0;i<width;++i)
        {
            for( int j = MIDDLE_BOTTOM ; j <= MIDDLE_TOP ; ++j )
            {
                if( !field[i,j].IsEmpty )
                {
                    return STEP.MIDIUM;
                }
            }
        }

        return STEP.LOW;
    }

    public IEnumerator CameraAction()
    {
        STEP check = CheckCameraStep();
        // The transition coroutine runs only when the step changes; Zoom is applied either way.
        if( check != CamStep )
        {
            yield return StartCoroutine( ZoomAction( (int)CamStep , (int)check ) );
        }
        Zoom( check );
    }


    IEnumerator ZoomAction( int str , int dst )
    {

        yield break;

    }
}
