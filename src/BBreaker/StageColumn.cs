/*
 * Draws one stage button on the stage map from the player's saved progress. SetLevel must be
 * called before the button is clicked, because the click listener added in Awake calls the
 * callback that SetLevel stores. SetLevel tints the images, writes the stage number, and then
 * chooses between locked and played states. It also sets the stars, the focus marker and whether
 * the button can be clicked, and turns the path arrow toward the next stage.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DORRATO;
using DORRATO.Generic;

namespace BBreaker
{
    public class StageColumn : MonoBehaviour
    {
        public Image[] m_starImage = new Image[3];
        public Text[] m_stageNumbers;
        public GameObject m_clearedGroup;
        public GameObject m_lockGroup;
        public GameObject m_focusedObject;
        public GameObject m_nextLinker;
        public Image[] m_colorImage;
        public Transform m_arrowIndicator;
        private Button m_stageButton;
        private int m_level;
        private Player.Stage m_clearInfo;
        private Action<int> OnSelectCallback;

        void Awake()
        {
            this.m_stageButton = this.GetComponent<Button>();
            if (this.m_stageButton)
            {
                // Requires a Button on this GameObject. SetLevel also sets its interactable flag
                // without checking for null.
                this.m_stageButton.onClick.AddListener(() => { this.OnSelectCallback(this.m_level); });
            }
        }

        public void SetLevel(int level, Action<int> callback, UnityEngine.Color color)
        {
            this.m_level = level;
            this.OnSelectCallback = callback;

            this.m_clearInfo = PlayerManager.GetClearInfo(level);
            var state = PlayerManager.GetClearState(this.m_level);

            for (int i = 0; i < this.m_colorImage.Length; i++)
            {
                this.m_colorImage[i].color = color;
            }

            for (int i = 0; i < this.m_stageNumbers.Length; i++)
            {
                this.m_stageNumbers[i].text = this.m_level.ToString();
            }

            var lockTexts = this.m_lockGroup.GetComponentsInChildren<Text>();
            foreach (var t in lockTexts)
            {
                t.color = color;
            }

            if (this.m_arrowIndicator)
            {
                // The arrow is hidden on every 20th level. For example, level 40 gives 40 % 20 =
                // 0, so it is hidden, and level 41 gives 1, so it is shown.
                this.m_arrowIndicator.gameObject.SetActive(0 < level % 20);
            }

            if (Player.Stage.State.NoPlay == state)
            {
                this.m_lockGroup.SetActive(true);
                this.m_clearedGroup.SetActive(false);
                this.m_nextLinker.SetActive(false);
            }
            else
            {
                this.m_lockGroup.SetActive(false);
                this.m_clearedGroup.SetActive(true);
                // The link to the next stage is shown only for the Clear state, not for any other
                // played state.
                this.m_nextLinker.SetActive(Player.Stage.State.Clear == state);

                for (int i = 0; i < this.m_starImage.Length; i++)
                {
                    // Star i is shown when i + 1 <= m_result. For example, a result of 2 shows
                    // stars 0 and 1 and hides star 2. No saved clear info hides all of them.
                    this.m_starImage[i].gameObject.SetActive(this.m_clearInfo != null && !((i + 1) > this.m_clearInfo.m_result));
                }
            }

            if(this.m_focusedObject)
            {
                // The focus sits on the available level, or on the level after it once the
                // available level has reached the last level.
                if (PlayerManager.GetAvailableLevel() <  PlayerManager.GetLastLevel())
                    this.m_focusedObject.SetActive(this.m_level == PlayerManager.GetAvailableLevel());
                else
                    this.m_focusedObject.SetActive(this.m_level == PlayerManager.GetAvailableLevel() + 1);
            }

            // Debug mode makes every stage clickable. Otherwise only stages whose state is not
            // NoPlay can be clicked.
            if (SystemBehaviour<Configure>.Instance.m_isDebugMode)
                m_stageButton.interactable = true;
            else
                m_stageButton.interactable = !(Player.Stage.State.NoPlay == state);

            if (this.m_arrowIndicator)
            {
                // The rotation follows level % 5 and level % 10. Level 15 gives a remainder of 0
                // and no rotation. Level 3 gives 3 % 10 < 5 and -90 degrees. Level 7 gives 7 and
                // +90 degrees. Level 0 or lower hides the arrow.
                if (this.m_level > 0)
                {
                    if ((this.m_level % 5) == 0)
                    {
                        this.m_arrowIndicator.localRotation = Quaternion.identity;
                    }
                    else if (5 > (this.m_level % 10))
                    {
                        this.m_arrowIndicator.localRotation = Quaternion.Euler(0, 0, -90f);
                    }
                    else
                    {
                        this.m_arrowIndicator.localRotation = Quaternion.Euler(0, 0, 90f);
                    }
                }
                else
                {
                    this.m_arrowIndicator.gameObject.SetActive(false);
                }
            }
        }
    }
}
