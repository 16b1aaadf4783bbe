/*
 * Loading screen panel that adds nothing to what AbstractPanel provides.
 */
using UnityEngine;

public class LoadingPanel : AbstractPanel {
}
