/*
 * Slide-in main menu that closes on a leftward swipe or a close request, and opens through TryOpen
 * only when every registered check agrees. Each enable shows the pull-list pickup count and
 * registers a new TouchKit swipe recognizer; OnDisable unregisters it and clears the swipe flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuPanel : MoveableMainPanel {
	public delegate bool TryOpenMenuDelegate();

	[SerializeField] private GameObject pickupIndicator;

	private UnityEngine.UI.Text pickupText;
	private TKSwipeRecognizer swipe;
	/// <summary>
	/// TryOpen runs these checks in order, and the first one that returns false stops the menu from
	/// opening.
	/// </summary>
	private List<TryOpenMenuDelegate> tryOpenDelegates;
	private bool isSwiping;

	private void OnEnable() {
		if (App.PullList != null) {
			if (pickupText == null) {
				pickupText = pickupIndicator.GetComponentInChildren<UnityEngine.UI.Text>(true);
			}
			// The badge shows only when there is at least one pickup item, and its label holds the
			// count.
			pickupIndicator.SetActive(App.PullList.PickupItems.Length > 0);
			pickupText.text = App.PullList.PickupItems.Length.ToString();
		}

		swipe = new TKSwipeRecognizer(TKSwipeDirection.Left, App.Options.MinimumSwipeDistance, App.Options.AllowedSwipeVariance);
		swipe.gestureRecognizedEvent += GestureRecognized;
		TouchKit.addGestureRecognizer(swipe);
	}

	private void OnDisable() {
		isSwiping = false;

		TouchKit.removeGestureRecognizer(swipe);
		swipe.gestureRecognizedEvent -= GestureRecognized;
		swipe = null;
	}

	public void OnClose() {
		MoveablePanel mainMenu = (MoveablePanel)App.UI["MainMenu"];
		// Skipped while a swipe is closing the menu, so the close transition is not started a
		// second time.
		if (mainMenu.isActiveAndEnabled && !isSwiping) {
			mainMenu.TransitionOutToLeft();
			mainMenu.DeactivateDelayed(App.Options.DefaultTransitionDuration);
			App.UI.HeaderPanel.turnOnCollider (false);
		}
	}

	private void GestureRecognized(TKSwipeRecognizer gesture) {
		if (gesture == swipe) {
			isSwiping = true;
			MoveablePanel mainMenu = (MoveablePanel)App.UI["MainMenu"];

			mainMenu.TransitionOutToLeft();
			mainMenu.DeactivateDelayed(App.Options.DefaultTransitionDuration);
			App.UI.HeaderPanel.turnOnCollider (false);
		}
	}

	public void AddTryOpenDelegate(TryOpenMenuDelegate del) {
		if (tryOpenDelegates == null) {
			tryOpenDelegates = new List<TryOpenMenuDelegate>();
		}
		tryOpenDelegates.Add(del);
	}

	public void RemoveTryOpenDelegate(TryOpenMenuDelegate del) {
		if (tryOpenDelegates != null && tryOpenDelegates.Contains(del)) {
			tryOpenDelegates.Remove(del);
		}
	}

	public void TryOpen() {
		if (tryOpenDelegates != null) {
			foreach (TryOpenMenuDelegate del in tryOpenDelegates) {
				if (!del()) {
					return;
				}
			}
		}
		Open();
	}

	/// <summary>
	/// Opens without consulting any registered check.
	/// </summary>
	public void ForceOpen() {
		Open();
	}

	private void Open() {
		TransitionInFromLeft ();
	}
}
