/*
 * Applies a preset search type and search string to the target browse panel when SetSearchCriteria
 * is called, and does nothing if no target is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SetPullListSearch : MonoBehaviour {
    [SerializeField]
    private PullListBrowsePanel target = null;

    [SerializeField]
    private PullListBrowsePanel.PullListSearchType searchType = PullListBrowsePanel.PullListSearchType.Category;

    [SerializeField]
    private string searchString = string.Empty;

    public void SetSearchCriteria() {
        if (target) {
            target.SetSearchType(searchType, searchString);
        }
    }
}
