/*
 * While enabled, registers a check with the main menu; the check refuses to open while items are
 * waiting to be added, and shows the unsaved-items dialog instead.
 */
using UnityEngine;
using Parse;

public class PullListMainPanel : MonoBehaviour {

	void OnEnable()
	{
		App.UI.MainMenuPanel.AddTryOpenDelegate(TryOpenDelegate);
	}

	void OnDisable()
	{
		App.UI.MainMenuPanel.RemoveTryOpenDelegate(TryOpenDelegate);
	}

	private bool TryOpenDelegate()
	{
		if (App.PullList.ItemsToAdd.Length > 0)
		{
			((AbstractPanel)App.UI["UnsavedItemsDialog"]).SetActive(true);
			return false;
		}

		return true;
	}
}
