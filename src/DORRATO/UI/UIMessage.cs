/*
 * Message popup filled from the argument list passed to Open: caption and message first, then one
 * or two pairs of button callback and label, with the layout chosen by the argument count. Each
 * button closes the popup before running its stored action, and a null callback defaults to Close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace DORRATO.UI
{
    public class UIMessage : UILayer
    {
        public Text m_captionText;
        public Text m_messageText;

        [Header("Left")]
        public Button m_leftButton;
        public Text m_leftButtonText;

        [Header("Right")]
        public Button m_rightButton;
        public Text m_rightButtonText;

        private UnityEngine.Events.UnityAction m_leftAction = null;
		private UnityEngine.Events.UnityAction m_rightAction = null;

        protected override void OnOpen()
        {
            base.OnOpen();
            
			if(null != m_captionText)
			{
				// These as-casts give null text when an argument is not a string.
				m_captionText.text = Arguments[0] as string;
			}

            m_messageText.text = Arguments[1] as string;

            // Only 4 or 6 arguments set up buttons; any other count leaves the buttons as in the
            // prefab and both actions null.
            switch (Arguments.Length)
            {
                // Single button
			    case (2 + 2):
                    m_leftButton.gameObject.SetActive(true);
                    m_rightButton.gameObject.SetActive(false);

                    // A null callback becomes Close, and a non-null argument that is not a
                    // UnityAction becomes null through the as-cast.
                    m_leftAction = (Arguments[2] == null) ? new UnityEngine.Events.UnityAction(Close) : Arguments[2] as UnityEngine.Events.UnityAction;
                    m_leftButtonText.text = Arguments[3] as string;
			    break;
                // Double button
                case (2 + 2 + 2):
                m_leftButton.gameObject.SetActive(true);
                m_rightButton.gameObject.SetActive(true);
                m_leftButton.gameObject.SetActive(true);

                // Left button
                m_leftAction = (Arguments[2] == null) ? new UnityEngine.Events.UnityAction(Close) : Arguments[2] as UnityEngine.Events.UnityAction;
                m_leftButtonText.text = Arguments[3] as string;

                // Right button
                m_rightButton.gameObject.SetActive(true);
                m_rightAction = (Arguments[4] == null) ? new UnityEngine.Events.UnityAction(Close) : Arguments[4] as UnityEngine.Events.UnityAction;
                m_rightButtonText.text = Arguments[5] as string;
                break;
            }
        }

        public void OnLeftButton()
        {
			// Close runs first and the stored action second; OnRightButton follows the same order.
			Close();
            
			if(null != m_leftAction)
			{
				m_leftAction();
			}
        }
		public void OnRightButton()
		{
            Close();

			if(null != m_rightAction)
			{
				m_rightAction();
			}
		}
    }
}
