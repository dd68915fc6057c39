/*
 * During a tutorial, casts a ray from the gameplay camera through the mouse and, if it hits the
 * current guest actor's plate or the hero actor, and the current tutorial item matches that
 * actor's TutorialItem id, reports the selection to TutorialManager and taps that actor's
 * InputHandler. Returns true when the input is consumed this way and false otherwise, so other
 * receivers can handle it.
 */
using UnityEngine;

public class ActorPlateInput : Gfx2DInputReceiverBase
{
    public override bool OnReceiveInput (Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
    {
        // The ray is built from Input.mousePosition; the canvasPosition and inputType parameters
        // are not used.
        Ray ray = MainGameObject.Instance.gameplayCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // Both a ray hit and an existing TutorialManager are required; otherwise the method falls
        // through to return false.
        if (Physics.Raycast(ray, out hit) &&
            TutorialManager.Instance != null)
        {
            // The guest check runs before the hero check, so a guest match returns before the hero
            // is considered.
            if (TutorialManager.Instance.currentActor != null)
            {
                InputHandler rcInputHandler = hit.transform.gameObject.GetComponent<InputHandler>();
                Plate plate = rcInputHandler != null ? rcInputHandler.gameObject.GetComponent<Plate>() : null;
                if (plate != null && plate.parentPlate != null)
                {
                    var buildingPlate = plate.parentPlate as BuildingPlate;
                    // The hit plate's parent must be the current actor's plate, and the current
                    // tutorial item id must equal the id on that plate's TutorialItem.
                    if (rcInputHandler != null &&
                        buildingPlate == TutorialManager.Instance.currentActor.plate &&
                        TutorialManager.Instance.GetCurrentTutorialItem().itemId == TutorialManager.Instance.currentActor.plate.GetComponent<TutorialItem>().itemId)
                    {
                        if (TutorialManager.Instance != null)
                            TutorialManager.Instance.OnEventFromLogic(TutorialAsset.InputType.selectGuest);
                        // The tutorial event is raised before the tap is forwarded.
                        rcInputHandler.OnTap();
                        return true;
                    }
                }
            }
            // The hero can be selected two ways: the hit object carries a HeroInputHelper, or the
            // hit plate's parent BuildingPlate holds the hero actor.
            if (TutorialManager.Instance.heroActor != null)
            {
                HeroInputHelper inputHelper = hit.transform.gameObject.GetComponent<HeroInputHelper>();
                Plate plate = hit.transform.gameObject.GetComponent<Plate>();
                if (inputHelper != null)
                {
                    InputHandler rcInputHandler = inputHelper.heroInput;
                    if (rcInputHandler != null &&
                        rcInputHandler == TutorialManager.Instance.heroActor.GetComponent<InputHandler>() &&
                        TutorialManager.Instance.GetCurrentTutorialItem().itemId == TutorialManager.Instance.heroActor.GetComponent<TutorialItem>().itemId)
                    {
                        if (TutorialManager.Instance != null)
                            TutorialManager.Instance.OnEventFromLogic(TutorialAsset.InputType.selectHero);
                        rcInputHandler.OnTap();
                        return true;
                    }
                }

                // Second route, used when the helper route did not return.
                var buildingPlate = plate != null ? plate.parentPlate as BuildingPlate : null;
                if (plate != null && buildingPlate != null && buildingPlate.actor == TutorialManager.Instance.heroActor)
                {
                    InputHandler rcInputHandler = buildingPlate.actor.GetComponent<InputHandler>();
                    if (rcInputHandler != null &&
                        rcInputHandler == TutorialManager.Instance.heroActor.GetComponent<InputHandler>() &&
                        TutorialManager.Instance.GetCurrentTutorialItem().itemId == TutorialManager.Instance.heroActor.GetComponent<TutorialItem>().itemId)
                    {
                        if (TutorialManager.Instance != null)
                            TutorialManager.Instance.OnEventFromLogic(TutorialAsset.InputType.selectHero);
                        rcInputHandler.OnTap();
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Returns false for every input type.
    /// </summary>
    public override bool RegisteredForEvent (Gfx2DInputTypeEnum inputType)
    {
        return false;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }
}
