/*
 * Runs a camera close-up on one building in three stages: a timed zoom into an orbit position,
 * touch-driven orbiting, and a timed zoom back to the saved view. SpecificFunction starts the
 * transition from the building model's placeholders, sets the static Instance and enables the
 * component. Awake leaves the component disabled, so LateUpdate runs only during a close-up.
 * LateUpdate first interpolates while fraction is below 1, then acts on
 * BuildingManager.closeUpState: stay orbits, exit swings back toward the start angle and calls
 * ExitCloseUpTransition, and exiting marks the sequence finished and disables the component.
 * OnReceiveInput turns the orbit and requests exit on a tap or a pinch.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingComponent_CloseUp : BuildingComponent
{
    /// <summary>
    /// Start and end of the current transition: entry uses the saved view as the start and the
    /// orbit point as the end, and ExitCloseUpTransition swaps them.
    /// </summary>
    Vector3 m_cameraPos;
    Transform m_cameraTransformTarget;
    Vector3 m_cameraTarget;
    Quaternion m_cameraRot;
    Quaternion m_cameraTargetRot;
    Transform m_cameraLookTarget;

    float m_cameraCloseUpAngle;
    float closeUpScrollSpeed;
    float closeUpRadius;

    float m_cameraSize;
    float m_cameraTargetSize;

    float m_selectionStartTime;
    float selectionTimeMultiplied;

    bool drag;
    float inputStartDistance;
    float lastTapTime;

    /// <summary>
    /// Up to two active touch channels; a filled second slot means a two-finger gesture.
    /// </summary>
    public Gfx2DInputManager.InputChannel[] m_listeningChannels = new Gfx2DInputManager.InputChannel[2];

    float heightOffset = 0f;
    float m_startAngle;
    Transform movablePivot;
    Vector2 minMaxHeight;

    float fraction;

    /// <summary>
    /// The component's default menu is added when the asset defines no buttons or asks to include
    /// the defaults; the asset's own buttons are always appended after it.
    /// </summary>
    public override void AddMenuButtons(BuildingMenuAsset menuAsset, List<MenuButtonData> menu)
    {
        if (asset.menuButtonList.Count == 0 || asset.includeDefaultMenuButtons)
        {
            menu.AddRange(menuAsset.GetMenuForComponent(asset.GetType()));
        }

        menu.AddRange(asset.menuButtonList);
    }

    public void OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
    {
        // Input is accepted only after LateUpdate has entered the stay state; taps, pinches and
        // the exit phase turn it off again.
        if (!canReceiveInput) return;

        switch (inputType)
        {
            case Gfx2DInputTypeEnum.up:
                {
                    if (m_listeningChannels[0] != null && m_listeningChannels[0].id == inputChannel.id) m_listeningChannels[0] = null;
                    if (m_listeningChannels[1] != null && m_listeningChannels[1].id == inputChannel.id) m_listeningChannels[1] = null;

                    // A release with no drag counts as a tap and requests exit. After a drag, the
                    // drag state resets only once both fingers are up.
                    if (!drag)
                    {
                        canReceiveInput = false;
                        BuildingManager.Instance.closeUpState = CloseUpState.exit;
                    }
                    else if (m_listeningChannels[1] == null && m_listeningChannels[0] == null)
                    {
                        inputStartDistance = 0f;
                        drag = false;
                    }
                    break;
                }
            case Gfx2DInputTypeEnum.down:
                {
                    // A new touch takes the first slot when that slot is free or already holds
                    // this touch; otherwise it takes the second, replacing any touch already
                    // there.
                    if (m_listeningChannels[0] == null || m_listeningChannels[0].id == inputChannel.id) m_listeningChannels[0] = inputChannel;
                    else m_listeningChannels[1] = inputChannel;
                    break;
                }
            case Gfx2DInputTypeEnum.beginDrag:
                {
                    drag = true;
                    inputStartDistance = 0f;
                    break;
                }
            case Gfx2DInputTypeEnum.drag:
                {
                    //single finger - rotate around the building
                    if (m_listeningChannels[1] == null)
                    {
                        inputStartDistance = 0f;

                        // A horizontal drag turns the orbit, wrapped into 0..360. Example: angle
                        // 5, delta.x 10, deltaTime 0.02 and speed 50 give 5 - 10 = -5, which is
                        // stored as 355.
                        m_cameraCloseUpAngle -= inputChannel.delta.x * Time.deltaTime * closeUpScrollSpeed;
                        if (m_cameraCloseUpAngle < 0f) m_cameraCloseUpAngle += 360f;
                        else if (m_cameraCloseUpAngle > 360f) m_cameraCloseUpAngle -= 360f;
                    }
                    else //dual finger - exit if pinching
                    {
                        if (m_listeningChannels[0] == null || m_listeningChannels[1] == null) return;

                        // The finger distance on the first two-finger drag frame becomes the
                        // reference for the pinch.
                        if (inputStartDistance == 0f)
                            inputStartDistance = Vector2.Distance(m_listeningChannels[0].position, m_listeningChannels[1].position);

                        float distance = Vector2.Distance(m_listeningChannels[0].position, m_listeningChannels[1].position);

                        // Fingers closing by more than 30 units from that reference trigger an
                        // exit, for example 200 down to 165; spreading them does nothing.
                        if ((inputStartDistance - distance) > 30f) //pinch - exit
                        {
                            canReceiveInput = false;
                            BuildingManager.Instance.closeUpState = CloseUpState.exit;
                        }
                    }

                    break;
                }
            case Gfx2DInputTypeEnum.endDrag:
                {
                    // The drag flag stays set here, so the later up event does not treat the
                    // release as a tap.
                    if (m_listeningChannels[0] != null && m_listeningChannels[0].id == inputChannel.id) m_listeningChannels[0] = null;
                    if (m_listeningChannels[1] != null && m_listeningChannels[1].id == inputChannel.id) m_listeningChannels[1] = null;

                    break;
                }
        }
    }

    public override void SpecificFunction(int iParam, System.Type componentType)
    {
        StartCloseUpTransition(buildingInstance.model.movablePivot, buildingInstance.model.cameraPlaceholder, buildingInstance.model.cameraLookAtPlaceholder, buildingInstance.model.heightOffset,
            buildingInstance.model.radius, buildingInstance.model.cameraSize, buildingInstance.model.speedMultiplier, buildingInstance.model.closeUpScrollSpeed, buildingInstance.model.minMaxHeight);

        // The static Instance points at the active close-up until LateUpdate clears it at the end.
        Instance = this;
        enabled = true;
    }

    public static BuildingComponent_CloseUp Instance;

    void Awake()
    {
        // Disabled until a close-up starts, so LateUpdate does no camera work at other times.
        enabled = false;
    }

    void LateUpdate()
    {
        if (fraction < 1f)
        {
            // Curve time is the elapsed time over the duration, multiplied by the curve's key
            // count (AnimationCurve.length). Example: with 2 keys and a 0.5 s duration, 0.25 s
            // evaluates at 1.0. The transition ends only once the curve returns 1 or more.
            fraction = BuildingManager.Instance.selectionCurve.Evaluate(BuildingManager.Instance.selectionCurve.length * ((Time.time - m_selectionStartTime) / (selectionTimeMultiplied)));

            // While entering, the orbit target follows the movable pivot's height plus the offset,
            // clamped to minMaxHeight.
            if (movablePivot && BuildingManager.Instance.closeUpState != CloseUpState.exit && BuildingManager.Instance.closeUpState != CloseUpState.exiting)
            {
                m_cameraTransformTarget.position = new Vector3(m_cameraTransformTarget.position.x, Mathf.Clamp(movablePivot.position.y + heightOffset, minMaxHeight.x, minMaxHeight.y), m_cameraTransformTarget.position.z);
                m_cameraTarget.y = m_cameraTransformTarget.position.y;
            }

            MainGameObject.Instance.gameplayCamera.transform.localPosition = Vector3.Lerp(m_cameraPos, m_cameraTarget, fraction);
            MainGameObject.Instance.gameplayCamera.orthographicSize = Mathf.Lerp(m_cameraSize, m_cameraTargetSize, fraction);
            // On entry the camera is aimed at the look target each frame; on exit it blends back
            // to the rotation saved before the close-up.
            if (BuildingManager.Instance.closeUpState != CloseUpState.exit && BuildingManager.Instance.closeUpState != CloseUpState.exiting)
            {
                Vector3 direction = m_cameraLookTarget.position - MainGameObject.Instance.gameplayCamera.transform.position;
                Quaternion newRot = Quaternion.LookRotation(direction);
                MainGameObject.Instance.gameplayCamera.transform.localRotation = Quaternion.Lerp(m_cameraRot, newRot, fraction);
            }
            else
            {
                MainGameObject.Instance.gameplayCamera.transform.localRotation = Quaternion.Lerp(m_cameraRot, m_cameraTargetRot, fraction);
            }
            
        }
        else if (BuildingManager.Instance.closeUpState == CloseUpState.stay)
        {
            // The stay state is set at the start but takes effect only after the entry fraction
            // reaches 1.
            canReceiveInput = true;
            RotateAround();
        }
        else if (BuildingManager.Instance.closeUpState == CloseUpState.exit)
        {
            canReceiveInput = false;
            // More than 45 degrees from the start angle, the camera first orbits back at up to 360
            // degrees per second. For example, from 300 with a start of 180 it moves 75 degrees,
            // about 0.21 s, before the exit zoom begins.
            if (Mathf.Abs(m_cameraCloseUpAngle - m_startAngle) > 45f)
            {
                m_cameraCloseUpAngle = Mathf.MoveTowards(m_cameraCloseUpAngle, m_startAngle, 360f * Time.deltaTime);
                RotateAround();
            }
            else
            {
                ExitCloseUpTransition();
            }
        }
        else if (BuildingManager.Instance.closeUpState == CloseUpState.exiting)
        {
            // Reached once the exit transition's fraction hits 1; the component then clears
            // Instance and switches itself off.
            BuildingManager.Instance.closeUpState = CloseUpState.finished;
            Instance = null;
            enabled = false;
        }
    }

    bool canReceiveInput;

    public void StartCloseUpTransition(Transform movableObject, Transform target, Transform lookAtTarget, float offset, float radius, float size, float speedMultiplier, float scrollSpeed, Vector2 heightConstrains)
    {
        drag = false;
        inputStartDistance = 0f;
        lastTapTime = -1f;

        // Close-up mode is flagged at entry and cleared only by ExitCloseUpDelegate.
        BuildingManager.Instance.m_bCloseUpMode = true;

        //back up all the information before the transition
        m_cameraPos = MainGameObject.Instance.gameplayCamera.transform.localPosition;
        m_cameraRot = MainGameObject.Instance.gameplayCamera.transform.localRotation;
        m_cameraSize = MainGameObject.Instance.gameplayCamera.orthographicSize;

        m_cameraLookTarget = lookAtTarget;
        m_cameraTransformTarget = target;
        m_cameraTargetSize = size;
        heightOffset = offset;
        closeUpScrollSpeed = scrollSpeed;
        //set the time to start transition
        m_selectionStartTime = Time.time;
        fraction = 0f;
        closeUpRadius = radius;
        movablePivot = movableObject;
        minMaxHeight = heightConstrains;

        //erase the Y axis to keep the unitary projection of cam forward vec onto the XZ plane
        m_cameraCloseUpAngle = 180f + Vector3.SignedAngle(new Vector3(MainGameObject.Instance.gameplayCamera.transform.forward.x, 0f, MainGameObject.Instance.gameplayCamera.transform.forward.z),
            Vector3.right, Vector3.up);

        // The entry angle is kept so the exit phase can swing the orbit back toward it.
        m_startAngle = m_cameraCloseUpAngle;

        // Example: a forward of (0, -1, 1) flattens to (0, 0, 1), whose signed angle to right
        // about up is 90, giving an angle of 270. Since cos 270 is 0 and sin 270 is -1, the orbit
        // point sits one radius toward -z from the target, along the view direction the camera
        // already had.
        float x = target.position.x + closeUpRadius * Mathf.Cos(m_cameraCloseUpAngle * Mathf.Deg2Rad);
        float z = target.position.z + closeUpRadius * Mathf.Sin(m_cameraCloseUpAngle * Mathf.Deg2Rad);

        //set the stay positions
        m_cameraTarget = new Vector3(x, target.position.y, z);

        // Entry lasts selectionTime divided by speedMultiplier, with the multiplier floored at
        // 0.1. For example, 1 s at speed 2 lasts 0.5 s, while speed 0 stretches it to 10 s.
        BuildingManager.Instance.closeUpState = CloseUpState.stay;

        //set the speed of the starting transition
        selectionTimeMultiplied = BuildingManager.Instance.selectionTime / Mathf.Max(0.1f, speedMultiplier);

        // set delegate for what happens at the end of transition
        BuildingManager.Instance.m_focusEndDelegate = EnterCloseUpDelegate;

        BuildingManager.Instance.m_mapCameraState = BuildingManager.MapCameraState.State_CameraCloseUp;
        //hide hud elements
        MainGameObject.Instance.hudObject.Hide();
        // The main HUD hidden here is restored in ExitCloseUpDelegate, and the plates stay on the
        // close-up layer until ExitCloseUpTransition.
        if (BuildingManager.Instance.currentHud)
        {
            BuildingManager.Instance.currentHud.Close();
        }
        BuildingManager.Instance.UnselectCurrentBuilding();
        BuildingManager.Instance.SetAllBuildingPlatesLayer(BuildingManager.Instance.buildingPlateCloseUpLayer);
    }

    public void ExitCloseUpTransition()
    {
        // Fresh channel slots drop any touches held when the exit began.
        m_listeningChannels = new Gfx2DInputManager.InputChannel[2];

        BuildingManager.Instance.closeUpState = CloseUpState.exiting;

        //set the entering transition information as the target for the exit transition and switch
        m_cameraTarget = m_cameraPos;
        // The saved pre-close-up view becomes the target and the current camera becomes the start,
        // so LateUpdate replays the transition in reverse.
        m_cameraTargetSize = m_cameraSize;
        m_cameraTargetRot = m_cameraRot;

        //back up the current information as info for the exit transition
        m_cameraPos = MainGameObject.Instance.gameplayCamera.transform.localPosition;
        m_cameraRot = MainGameObject.Instance.gameplayCamera.transform.localRotation;
        m_cameraSize = MainGameObject.Instance.gameplayCamera.orthographicSize;

        //set the time to start the exit transition
        m_selectionStartTime = Time.time;

        fraction = 0f;
        // Close-up mode stays flagged during the exit zoom; ExitCloseUpDelegate clears it and
        // restores the HUD.
        BuildingManager.Instance.m_bCloseUpMode = true;

        BuildingManager.Instance.m_focusEndDelegate = ExitCloseUpDelegate;

        BuildingManager.Instance.SetAllBuildingPlatesLayer(TutorialManager.Instance.defaultLayer);
    }

    float GetCamAngle()
    {
        float a = MainGameObject.Instance.gameplayCamera.transform.localEulerAngles.y;
        // Snaps the yaw to a multiple of 90 plus 45. For 10 degrees, (10 + 315) / 90 = 3.61 rounds
        // to 4, giving 405.
        float an = Mathf.Round(((a + 315f) / 90f)) * 90f + 45f;

        var dif = an - a;
        for (; (dif > 180f); dif -= 360f) ;
        for (; (dif < -180f); dif += 360f) ;

        return an;
    }

    public void EnterCloseUpDelegate()
    {
    }

    public void ExitCloseUpDelegate()
    {
        BuildingManager.Instance.m_bCloseUpMode = false;
        MainGameObject.Instance.hudObject.Restore();
    }
       
    void RotateAround()
    {
        // The orbit point lies closeUpRadius from the target at the current angle on the XZ plane;
        // its height comes from the target after the update below.
        float x = m_cameraTransformTarget.position.x + closeUpRadius * Mathf.Cos(m_cameraCloseUpAngle * Mathf.Deg2Rad);
        float z = m_cameraTransformTarget.position.z + closeUpRadius * Mathf.Sin(m_cameraCloseUpAngle * Mathf.Deg2Rad);

        if (movablePivot)
        {
            // The target eases 4% of the way toward the clamped pivot height each frame, smoothing
            // vertical motion.
            m_cameraTransformTarget.position = Vector3.Lerp(m_cameraTransformTarget.position,
                new Vector3(m_cameraTransformTarget.position.x, Mathf.Clamp(movablePivot.position.y + heightOffset, minMaxHeight.x, minMaxHeight.y), m_cameraTransformTarget.position.z), 0.04f);
        }
        
        Vector3 pos = new Vector3(x, m_cameraTransformTarget.position.y, z);

        // The camera closes 60% of the remaining gap each frame, then turns to face the look
        // target.
        MainGameObject.Instance.gameplayCamera.transform.localPosition = Vector3.Lerp(MainGameObject.Instance.gameplayCamera.transform.localPosition, pos, 0.6f);
        MainGameObject.Instance.gameplayCamera.transform.LookAt(m_cameraLookTarget);
    }
}
