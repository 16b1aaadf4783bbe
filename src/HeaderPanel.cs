/*
 * Drives the top header bar: it recolours the bar and its borders, toggles the main menu, and
 * slides the settings panel in and out through App.UI. Before leaving a panel for settings it
 * stores that panel's name, so the next settings toggle can slide the same panel back in and make
 * it current again.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeaderPanel : MonoBehaviour {
	[SerializeField] private Text headerTitle;
	[SerializeField] private Image bgImage;
	[SerializeField] private RawImage logoImage;
	[SerializeField] private GameObject borders;
	public GameObject alphaCollider;

	/// <summary>
	/// Name of the panel that was current when settings last opened; stays empty until settings has
	/// been opened once.
	/// </summary>
	private string prevPanelTarget = string.Empty;

	public void SetHeaderTitle(string title, Color bgColor, Texture2D logo) {
		headerTitle.text = title;
		bgImage.color = bgColor;
		logoImage.texture = logo;

		// Every Image under borders, at any depth, takes the header background colour.
		foreach(Image img in borders.GetComponentsInChildren<Image>())
		{
			img.color = bgColor;
		}
	}

	/// <summary>
	/// Toggles the main menu; alphaCollider is switched on while the menu is open and off when it
	/// closes.
	/// </summary>
	public void TryOpenMainMenu() {
		if (App.UI.MainMenuIsActive) {
			App.UI.MainMenuPanel.OnClose();
			turnOnCollider (false);
		} else {
			App.UI.MainMenuPanel.TryOpen();
			turnOnCollider (true);
		}
	}

	public void TryOpenSettingsMenu() {
		if (App.UI.MainMenuIsActive) {
			App.UI.MainMenuPanel.OnClose();
			if (!App.UI.SettingsIsActive) {
				prevPanelTarget = App.UI.CurrentPanel;
				MoveablePanel prevPanel = (MoveablePanel)App.UI[prevPanelTarget];
				prevPanel.TransitionOutToLeft(App.Options.DefaultTransitionDuration);
				App.UI.SetCurrentPanel("Settings");

				MoveablePanel settings = (MoveablePanel)App.UI["Settings"];
				settings.TransitionInFromRight(App.Options.DefaultTransitionDuration);
			}
		} else if (App.UI.SettingsIsActive) {
			App.UI.MainMenuPanel.OnClose();

			MoveablePanel settings = (MoveablePanel)App.UI["Settings"];
			settings.TransitionOutToRight();
			settings.DeactivateDelayed(App.Options.DefaultTransitionDuration);

			MoveablePanel prevPanel = (MoveablePanel)App.UI[prevPanelTarget];
			prevPanel.SetDepth(App.Options.ActivePanelDepth);
			prevPanel.TransitionInFromLeft();

			MoveablePanel curPanel = (MoveablePanel)App.UI[App.UI.CurrentPanel];
			curPanel.DeactivateDelayed(App.Options.DefaultTransitionDuration);

			App.UI.SetCurrentPanel(prevPanelTarget);
		} else {
			prevPanelTarget = App.UI.CurrentPanel;

			MoveablePanel prevPanel = (MoveablePanel)App.UI[prevPanelTarget];
			prevPanel.TransitionOutToLeft(App.Options.DefaultTransitionDuration);

			App.UI.SetCurrentPanel("Settings");

			MoveablePanel settings = (MoveablePanel)App.UI["Settings"];
			settings.TransitionInFromRight(App.Options.DefaultTransitionDuration);
		}
	}

	public void turnOnCollider(bool b){
		alphaCollider.SetActive (b);
	}
}
