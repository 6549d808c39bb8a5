/*
 * Shows the current swap mode as a small white label on the game's difficulty-selection view.
 * Plugin calls FindMenu each frame while outside a level. The first time a difficulty view
 * controller exists, it is stored, Init builds the label under it, and foundMenu stops further
 * searches. Later mode changes reach the label through ChangeModeText.
 */
using TMPro;
using UnityEngine;
using VRUI;

namespace HitSwap
{
    class HitSwapUI : MonoBehaviour
    {
        StandardLevelDifficultyViewController menu = null;
        VRUIViewController leftScreen = null;

        #region Main Menu UI

        TextMeshProUGUI modeText = null;
        internal bool foundMenu = false;

        void Awake()
        {

        }

        /// <summary>
        /// Once foundMenu is true, later calls do nothing, so each HitSwapUI instance builds the
        /// label at most once unless foundMenu is reset from outside.
        /// </summary>
        internal void FindMenu(SwapMode mode)
        {
            if (FindObjectOfType<StandardLevelDifficultyViewController>() != null)
            {
                if (!foundMenu)
                {
                    foundMenu = true;
                    menu = FindObjectOfType<StandardLevelDifficultyViewController>();
                    Init(mode.ToString());
                }
            }
        }

        internal void Init(string mode)
        {
            CreateModeText(mode);
        }

        /// <summary>
        /// A change made before the label exists is dropped; the label then starts with whatever
        /// text FindMenu passes to Init.
        /// </summary>
        internal void ChangeModeText(string text)
        {
            if (modeText != null) modeText.SetText(text);
        }

        internal void CreateModeText(string mode)
        {
            // Depends on FindMenu having stored menu first; the difficulty controller is used only
            // for its rectTransform as the label's parent.
            leftScreen = menu;

            modeText = new GameObject("HitSwapModeText").AddComponent<TextMeshProUGUI>();
            // Passing false keeps the label's local values instead of preserving its world
            // placement, so the anchors and scale below are relative to the parent view.
            modeText.rectTransform.SetParent(leftScreen.rectTransform, false);
            modeText.font = Resources.Load<TMP_FontAsset>("Teko-Medium SDF No Glow");
            modeText.SetText(mode);
            modeText.color = Color.white;
            modeText.fontSize = 20;
            modeText.alignment = TextAlignmentOptions.Center;
            // Both anchors at the top centre fix the label to that point; the anchored position
            // below puts it 75 units beneath the top edge, and the box is then scaled to a
            // quarter.
            modeText.rectTransform.anchorMin = new Vector2(0.5f, 1);
            modeText.rectTransform.anchorMax = new Vector2(0.5f, 1);
            modeText.rectTransform.sizeDelta = new Vector2(80, 10);
            modeText.rectTransform.anchoredPosition = new Vector2(0, -75);
            modeText.rectTransform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
        }

        #endregion
    }
}
