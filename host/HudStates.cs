// The engine's part for the main HUD: its animator controller (the states whose MainHudStateBehavior hands MainHud its
// current state), the HUD events that set its triggers, and what the states' clips show (the build panel slid in).
using UnityEngine;

namespace Host
{
	public class HudStates : MonoBehaviour
	{
		/// <summary>
		/// A state's clip: the build panel slid up onto the screen while the state is on, below it otherwise (it stays
		/// active, so its lists are set up with the HUD); the hidden state slides the HUD off, buttons and all, but for
		/// the top bar (the currencies and the token popup), which the currencies' own events slide up off the screen.
		/// </summary>
		public class PanelClip : StateMachineBehaviour
		{
			public bool panelShown;
			public bool hudShown;

			public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
			{
				var states = animator.GetComponent<HudStates>();
				Slide(states.buildPanel, panelShown ? 0f : -1f);
				Slide(animator.gameObject, hudShown ? 0f : -1f);
				states.hudShown = hudShown;
				states.SlideTopBar();
				Slide(states.parkInfo, hudShown ? 0f : 1f);
			}
		}

		/// <summary>Puts the panel y screen heights above its place (0: on it), and lays it out there once it is in the HUD.</summary>
		static void Slide(GameObject panel, float y)
		{
			Transform t = panel.transform;
			t.localPosition = new Vector3(0f, y, t.localPosition.z);
			var rect = panel.GetComponent<Gfx2DRect>();
			if (rect._parentElement == null) return;
			rect.UpdateFromTransform();
			rect.RefreshLayout();
		}

		public GameObject buildPanel;
		/// <summary>The park info, which stays on the screen while the HUD is slid off.</summary>
		public GameObject parkInfo;
		bool hudShown = true;
		bool currenciesShown = true;

		/// <summary>The top bar on the screen while the currencies are shown, whether the HUD is slid off or not; above it otherwise.</summary>
		void SlideTopBar()
		{
			Slide(GetComponentInChildren<TopBar>(true).gameObject, (hudShown ? 0f : 1f) + (currenciesShown ? 0f : 1f));
		}

		public static void Add(MainHud hud, GameObject buildPanel)
		{
			var controller = new RuntimeAnimatorController();
			State(controller, "Default", typeof(MainHudState_Default), false);
			State(controller, "PanelOpen", typeof(MainHudState_PanelOpen), true);
			State(controller, "SubPanelOpen", typeof(MainHudState_SubPanelOpen), true);
			State(controller, "Hidden", typeof(MainHudState_Hidden), false);
			controller.AddTransition("Default", "OpenPanel", "PanelOpen");
			controller.AddTransition("PanelOpen", "ClosePanel", "Default");
			controller.AddTransition("PanelOpen", "OpenSubPanel", "SubPanelOpen");
			controller.AddTransition("SubPanelOpen", "CloseSubPanel", "PanelOpen");
			controller.AddTransition("SubPanelOpen", "CloseAll", "Default");
			controller.AddTransition("Default", "Hide", "Hidden");
			controller.AddTransition("Hidden", "Restore", "Default");
			// From any state: a building dropped from the panel hides the HUD until it is accepted or rejected (Restore).
			controller.AddTransition(null, "HideAll", "Hidden");
			controller.AddTransition("Hidden", "ShowAll", "Default");
			hud.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
			hud.gameObject.AddComponent<HudStates>().buildPanel = buildPanel;
			Slide(buildPanel, -1f);
		}

		static void State(RuntimeAnimatorController controller, string name, System.Type state, bool panelShown)
		{
			var behaviour = ScriptableObject.CreateInstance<MainHudStateBehavior>();
			behaviour.mainHudState.Value = state.Name;
			var clip = ScriptableObject.CreateInstance<PanelClip>();
			clip.panelShown = panelShown;
			clip.hudShown = state != typeof(MainHudState_Hidden);
			controller.AddState(name, 0f, behaviour, clip);
		}

		void Awake()
		{
			MainHud.Events events = GetComponent<MainHud>().events;
			Animator animator = GetComponent<Animator>();
			events.openPanelEvent.AddListener(() => animator.SetTrigger("OpenPanel"));
			events.closePanelEvent.AddListener(() => animator.SetTrigger("ClosePanel"));
			events.openSubPanelEvent.AddListener(() => animator.SetTrigger("OpenSubPanel"));
			events.closeSubPanelEvent.AddListener(() => animator.SetTrigger("CloseSubPanel"));
			events.closeAllEvent.AddListener(() => animator.SetTrigger("CloseAll"));
			events.hideEvent.AddListener(() => animator.SetTrigger("Hide"));
			events.restoreEvent.AddListener(() => animator.SetTrigger("Restore"));
			events.hideAllEvent.AddListener(() => animator.SetTrigger("HideAll"));
			events.showAllEvent.AddListener(() => animator.SetTrigger("ShowAll"));
			events.hideCurrenciesEvent.AddListener(() => { currenciesShown = false; SlideTopBar(); });
			events.showCurrenciesEvent.AddListener(() => { currenciesShown = true; SlideTopBar(); });
		}
	}
}
