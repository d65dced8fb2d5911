/*
 * Singleton that runs the game's UI canvas. On initialize it picks a RatioConfig from the camera
 * aspect and sets the canvas scaler match, safe area, root margins and the top banner space. Open
 * loads UILayer prefabs from Resources under m_uiPath or reuses stored ones, parenting Hud layers
 * under m_hudLayer and keeping other layers on a popup stack under m_popupLayer. OnClose destroys
 * popups and parks Huds in m_popupStorage. Update routes Escape to the top popup, then to the
 * current Hud, then opens Quit. Helpers cover message boxes, progress bars, fades and
 * pointer-over-UI checks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;


using DORRATO.Generic;
using DORRATO.Input;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DORRATO.Table;

namespace DORRATO.UI
{
	public sealed class UIManager : SingletonBehaviour<UIManager>
	{
        /// <summary>
        /// Gives null instead of throwing when Instance is null.
        /// </summary>
        public static Camera Camera { get { return null != Instance ? Instance.m_camera : null; } }
		public Camera m_camera;
		public Canvas m_canvas;

		public RectTransform m_rootLayer;
        public RectTransform m_hudLayer;
		public RectTransform m_popupLayer;
		public RectTransform m_popupStorage;

		public GameObject m_blankProgressBar;
		public GameObject m_systemProgressBar;
		public EventSystem m_eventSystem;

		public float m_inchToCm = 2.54F;
		public float m_dragThresholdCM = 0.5f;

		public FadeImage m_fadeController;

        [Serializable]
        public class RatioConfig
        {
            public string m_comment; 
            public float m_ratio;
            public float m_topOffset;
            public float m_bottomOffset;
            public float m_canvasScalerMatch;
            public float m_boardScale;
            public bool m_availableTopBanner;
        };
        /// <summary>
        /// False whenever OnInitialize found no matching config, since CurrentRatioConfig then
        /// stays null.
        /// </summary>
        public bool IsAvailableTopBanner {get{return CurrentRatioConfig == null ? false : CurrentRatioConfig.m_availableTopBanner;}}

		public bool m_usingSafeCanvas = true;

		public string m_uiPath = "UI";

		public RatioConfig[] m_ratioConfigs;
		private GraphicRaycaster m_rayCaster;
		private CanvasScaler m_canvasScaler;
        private UILayer m_curHudLayer;

        /// <summary>
        /// Amount trimmed from the top of m_hudLayer when the chosen config allows a top banner.
        /// </summary>
        public float m_bannerSize = 96;

		public RatioConfig CurrentRatioConfig { get; private set; }
        
		// UI Load system.
        private Dictionary<string, UILayer> m_storedLayerList = new Dictionary<string, UILayer>();
        
		// Popup Stack.
		private List<UILayer> m_popupLayerStack = new List<UILayer>();

		/// <summary>
		/// Created on first use in GetRaycasts and reused by every later call.
		/// </summary>
		private PointerEventData m_pointerEventData = null;

        /// <summary>
        /// Stretches the rect over its whole parent with no margins; a null rect is skipped.
        /// </summary>
        private void InitLayerAnchor(RectTransform rectTransform)
        {
			if(rectTransform)
			{
				rectTransform.anchorMin = Vector2.zero;
				rectTransform.anchorMax = Vector2.one;
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;
			}
        }

		protected override void OnInitialize()
        {
			if(!m_camera)
			{
				// Camera.main binds to UnityEngine.Camera here, not to this class's static Camera
				// property, because C# allows the type name when the property has the same name as
				// its type.
				m_camera = Camera.main;
			}

            if (Application.platform == RuntimePlatform.Android)
            {
                // The drag threshold is converted from centimetres to pixels: 0.5 cm at 320 dpi
                // gives (int)62.99, which is 62 pixels.
                m_eventSystem.pixelDragThreshold = (int)(m_dragThresholdCM * Screen.dpi / m_inchToCm);
            }

			if(!m_canvas)
			{
                m_canvas = GetComponent<Canvas>();
			}

			// m_rayCaster is needed by GetRaycasts and m_canvasScaler by ReferenceAspectRatio;
			// both are read from this GameObject.
			m_rayCaster = GetComponent<GraphicRaycaster>();
			m_canvasScaler = GetComponent<CanvasScaler>();

            InitLayerAnchor(m_hudLayer);
            InitLayerAnchor(m_popupLayer);
            InitLayerAnchor(m_popupStorage);

			// Closed Hud layers are parked in the storage object, so keeping it inactive hides
			// them.
			if(m_popupStorage)
			{
                m_popupStorage.gameObject.SetActive(false);
			}

			if(!m_fadeController)
			{
                // Passing true also searches inactive children, so a FadeImage that is disabled in
                // the scene is still found.
                m_fadeController = GetComponentInChildren<FadeImage>(true);
			}

            m_fadeController.gameObject.SetActive(false);

			if(m_blankProgressBar)
			{
				m_blankProgressBar.SetActive(false);
			}

			if(m_systemProgressBar)
			{
				m_systemProgressBar.SetActive(false);
			}

			float aspectRatio = m_camera.aspect;
			Log.Trace("Camera aspect ratio: " + aspectRatio);

			// Scans from the first config up and keeps the first one whose ratio is not below the
			// camera aspect. The configs are expected to be sorted by ascending ratio. If every
			// ratio is below the aspect, no config is chosen and the scaler is left untouched.
			for( int i = 0; i < m_ratioConfigs.Length; ++ i )
			{
                var config = m_ratioConfigs[i];
                
				if( aspectRatio <= config.m_ratio )
				{
                    CurrentRatioConfig = config;
					break;
				}
			}

			UpdateCanvasScaler(CurrentRatioConfig);
		}

		/// <summary>
		/// Converts Screen.safeArea from pixels into 0..1 anchors; on a 2000-pixel-tall screen, a
		/// safe area starting at y=50 with height 1850 gives y anchors of 0.025 and 0.95.
		/// </summary>
		private void UpdateSaferect(RectTransform targetRect)
        {
			var safeArea = Screen.safeArea;
			var anchorMin = safeArea.position;
            var anchorMax = anchorMin + safeArea.size;
            anchorMin.x /= Screen.width;
            anchorMin.y /= Screen.height;
            anchorMax.x /= Screen.width;
            anchorMax.y /= Screen.height;
            targetRect.anchorMin = anchorMin;
            targetRect.anchorMax = anchorMax;
            
			Log.Trace("Safe Area: " + Screen.safeArea);
        }
        private void UpdateCanvasScaler(RatioConfig config)
        {
            if(null == config)
			{
				return;
			}

            Log.Trace("Update UI Scaler - " + config.m_comment);

            var canvasScaler = GetComponent<CanvasScaler>();
            // 0 scales the canvas by width, 1 by height, and values in between blend the two.
            canvasScaler.matchWidthOrHeight = config.m_canvasScalerMatch;

			if(m_usingSafeCanvas)
			{
	            UpdateSaferect(m_rootLayer);
			}
			// Applied after the safe-area anchors, so these are margins inside the safe area; a
			// positive bottom offset raises the bottom edge, and only a negative top offset lowers
			// the top edge. Horizontal offsets are reset to 0.
			m_rootLayer.offsetMin = new Vector2(0f, config.m_bottomOffset);
			m_rootLayer.offsetMax = new Vector2(0f, config.m_topOffset);

			if( config.m_availableTopBanner )
			{
				// Lowers the HUD layer's top edge by m_bannerSize to leave room for the banner.
				m_hudLayer.offsetMax = new Vector2(0f, -m_bannerSize);
			}
        }
        public float AspectRatio { get { return m_camera.aspect; } }
		/// <summary>
		/// Width over height of the scaler's reference resolution, so 720x1280 gives 0.5625;
		/// without a scaler this falls back to the camera aspect.
		/// </summary>
		public float ReferenceAspectRatio 
		{ 
			get 
			{
                if(m_canvasScaler)
				{
                    return m_canvasScaler.referenceResolution.x / m_canvasScaler.referenceResolution.y;
				}
				else
				{
					return m_camera.aspect;
				}
			}
		}

        /// <summary>
        /// The prefab root must carry a UILayer; the rename matters because Find and IsOpen match
        /// layers by their GameObject name.
        /// </summary>
        private UILayer InstantiateLayer(UnityEngine.Object original, string uiName)
        {
            var instantiatedObject 
				= GameObject.Instantiate(original) as GameObject;
			
			var uiLayer = instantiatedObject.GetComponent<UILayer>();
            
			uiLayer.name = uiName;
            
			return uiLayer;
        }

        /// <summary>
        /// A stored or registered layer is returned by name without loading anything. Otherwise the
        /// prefab at m_uiPath/uiName is loaded and a new copy is made, and the result is null, with
        /// an error logged, when the prefab is missing.
        /// </summary>
        private UILayer GetSafeLayer(string uiName)
        {
			UILayer uiLayer = null;
            
			if( m_storedLayerList.ContainsKey(uiName) )
			{
				return m_storedLayerList[uiName];
			}

           	var path = m_uiPath + "/" + uiName;
            var res = Resources.Load<GameObject>(path);
            
			if( null != res )
            {
                if( IsOpen(uiName) )
                {
                    // Adds a three-digit suffix from 100 to 199, such as Message_137; the integer
                    // Random.Range excludes 200.
                    uiName += string.Format("_{0:00}", UnityEngine.Random.Range(100, 200));
                }

                uiLayer = InstantiateLayer(res, uiName);
                
				if( UILayer.Type.Hud == uiLayer.m_layerType )
				{
					// Only Hud layers are cached under their name, so each Open of a popup makes a
					// new copy, which OnClose destroys.
					m_storedLayerList.Add(uiName, uiLayer);
				}
			}
            else
            {
                Log.Error("Could not find UI prefab - name: " + path);
            }

            return uiLayer;
        }

        /// <summary>
        /// SetParent keeps the world position, so offsets, anchored position and scale are reset
        /// afterwards to make the layer fill its new parent.
        /// </summary>
        private void SetRectTransform(RectTransform rectTransform, Transform Parent)
        {
            rectTransform.SetParent(Parent);
            rectTransform.offsetMax = Vector2.zero;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.anchoredPosition3D = Vector3.zero;
            rectTransform.transform.localScale = Vector3.one;
        }
        

        /// <summary>
        /// Stored layers are searched before open popups; the as-cast gives null when the layer
        /// found is not a T.
        /// </summary>
        public T Find<T>(string uiName) where T : UILayer
        {
			// Find from loaded ui list.
			if(m_storedLayerList.ContainsKey(uiName))
			{
				return m_storedLayerList[uiName] as T;
			}

			// Find from visible list.
			return m_popupLayerStack.Find( layer => layer.name == uiName) as T;
        }

        public UILayer Find(string uiName)
        {
            // Find from loaded ui list.
            if (m_storedLayerList.ContainsKey(uiName))
            {
                return m_storedLayerList[uiName];
            }

            // Find from visible list.
            return m_popupLayerStack.Find(layer => layer.name == uiName);
        }

        /// <summary>
        /// Adds a scene-placed layer under its GameObject name and deactivates it, so Open reuses
        /// it instead of loading a prefab. A duplicate name is logged and skipped, and the
        /// duplicate stays active.
        /// </summary>
        public void Register(UILayer uiLayer)
        {
            if( m_storedLayerList.ContainsKey(uiLayer.name) )
            {
                Log.Warning("Aready registered UI Layer - " + uiLayer.name );
                return;
            }

            uiLayer.gameObject.SetActive(false);
            m_storedLayerList.Add(uiLayer.name, uiLayer);
        }

        /// <summary>
        /// Only the popup stack is searched, so Hud layers never count as open.
        /// </summary>
        public bool IsOpen(string uiName)
        {
			return null != m_popupLayerStack.Find((UILayer layer) => { return layer.name == uiName; });
        }

		public T Open<T>(string uiName, params object[] args) where T : UILayer
		{
			UILayer targetLayer = null;

			// An already open popup moves to the end of the stack and to the last sibling, so it
			// draws on top and gets Escape first. Its Open is not called again, and args are
			// dropped.
			if( IsOpen(uiName) )
			{
				// if already opend.
				targetLayer = m_popupLayerStack.Find((UILayer l) => { return l.name == uiName; });
				
				if(null != targetLayer)
				{
					m_popupLayerStack.Remove(targetLayer);
					targetLayer.transform.SetAsLastSibling();
					m_popupLayerStack.Add(targetLayer);

					return targetLayer as T;
				}
			}

			targetLayer = GetSafeLayer(uiName);
			
			// Unity's bool conversion also treats a destroyed layer as missing.
			if( targetLayer)
			{
				if(targetLayer.m_layerType == UILayer.Type.Hud)
				{
                    // The newest Hud becomes the one Update asks to handle Escape; the previous
                    // Hud is not closed here.
                    m_curHudLayer = targetLayer;
                    SetRectTransform((RectTransform)targetLayer.transform, m_hudLayer);
				}
				else
				{
                    SetRectTransform((RectTransform)targetLayer.transform, m_popupLayer);
					// The end of the list is treated as the top by Update and IsModalOpen.
					m_popupLayerStack.Add(targetLayer);
				}

                // Activated before Open(args), so the layer's setup runs on an active object.
                targetLayer.gameObject.SetActive(true);
				targetLayer.Open(args);
            }
            else
            {
				Log.Error("This is not a valid ui asset(" + uiName + ")");
            }

            return targetLayer as T;
		}

        /// <summary>
        /// True when any open popup is not a Tip; a stack holding a Tip and a Popup is modal, while
        /// a Tip alone is not.
        /// </summary>
        public bool IsModalOpen
        {
            get
            {
                if (m_popupLayerStack.Count > 0)
                {
                    for (int i = m_popupLayerStack.Count - 1; i >= 0; --i)
                    {
                        if(m_popupLayerStack[i].m_layerType != UILayer.Type.Tip)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public UILayer Open(string uiName, params object[] args)
        {
			return Open<UILayer>(uiName, args);
        }

		/// <summary>
		/// Popups leave the stack and are destroyed. A Hud is hidden and moved into m_popupStorage,
		/// so its cached instance can be opened again.
		/// </summary>
		public void OnClose(UILayer uiLayer)
		{
			if( uiLayer.m_layerType != UILayer.Type.Hud)
			{
				m_popupLayerStack.Remove(uiLayer);
                GameObject.Destroy(uiLayer.gameObject);
			}
			else
			{
				uiLayer.gameObject.SetActive(false);
				uiLayer.transform.SetParent(m_popupStorage);
			}
		}
        /// <summary>
        /// Raycasts only this canvas's GraphicRaycaster at a screen position and returns a new list
        /// on each call.
        /// </summary>
        List<RaycastResult> GetRaycasts(Vector2 position)
        {
            List<RaycastResult> results = new List<RaycastResult>();

            if (null == m_pointerEventData)
            {
                m_pointerEventData = new PointerEventData(m_eventSystem);
            }

            m_pointerEventData.position = position;

            m_rayCaster.Raycast(m_pointerEventData, results);

            return results;
        }
        /// <summary>
        /// Uses the mouse position and every raycaster of the current EventSystem. A hit counts
        /// only for an Image with raycastTarget, an interactable Selectable or a Popup layer, so a
        /// hit on other graphics such as Text does not count.
        /// </summary>
        private bool IsPointerOverUIObject()
        {
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y);
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

            if (results.Count > 0)
            {
                for (int i = 0; i < results.Count; ++i)
                {

                    if (null != results[i].gameObject)
                    {
						var image = results[i].gameObject.GetComponent<Image>();

						if (null != image && image.raycastTarget)
						{
							return true;
						}

						var selectable = results[i].gameObject.GetComponent<Selectable>();

						if (null != selectable && selectable.interactable)
						{
							return true;
						}

						var uiLayer = results[i].gameObject.GetComponent<UILayer>();
						if (null != uiLayer)
						{
							if(uiLayer.m_layerType == UILayer.Type.Popup)
							{
	                            return true;
							}
						}
                    }
                }
            }

            return false;
        }
		/// <summary>
		/// An open non-Tip popup counts as covering the whole screen, wherever the pointer is.
		/// </summary>
		public bool IsCoveredUI()
		{
            
			if( IsModalOpen )
			{
                return true;
			}

            return IsPointerOverUIObject();
		}

        /// <summary>
        /// The Message popup takes four arguments (caption, message, callback, button text) for one
        /// button or six for two, and UIMessage picks the layout from the count. The plain
        /// overloads localize every text, the Indirect ones pass texts as given, and
        /// MessageIndirect localizes only the caption.
        /// </summary>
        public static UIMessage MessageBox(string caption, string message)
        {
            return Instance.Open<UIMessage>("Message", TextTable.Localize(caption), TextTable.Localize(message), null, TextTable.Localize("ok"));
        }

        public static UIMessage MessageIndirect(string caption, string message)
        {
            return Instance.Open<UIMessage>("Message", TextTable.Localize(caption), message, null, TextTable.Localize("ok"));
        }
        public static UIMessage MessageBox(string caption, string message, UnityAction callBack, string buttonText)
        {
            return Instance.Open<UIMessage>("Message", TextTable.Localize(caption), TextTable.Localize(message), callBack, TextTable.Localize(buttonText));
        }
        public static UIMessage MessageBoxIndirect(string caption, string message, UnityAction callBack, string buttonText)
        {
            return Instance.Open<UIMessage>("Message", caption, message, callBack, buttonText);

        }
        public static UIMessage MessageBoxIndirect(string caption, string message, UnityAction leftButtonCallBack, string strLeftButton, UnityAction rightButtonCallBack, string strRightButton)
        {
            return Instance.Open<UIMessage>("Message", caption, message, leftButtonCallBack, strLeftButton, rightButtonCallBack, strRightButton);
        }
        public static UIMessage MessageBox(string caption, string message, UnityAction leftButtonCallBack, string strLeftButton, UnityAction rightButtonCallBack, string strRightButton)
        {
            return Instance.Open<UIMessage>("Message", TextTable.Localize(caption), TextTable.Localize(message), leftButtonCallBack, TextTable.Localize(strLeftButton), rightButtonCallBack, TextTable.Localize(strRightButton));
        }
        /// <summary>
        /// The blank bar is used only when it is requested and present; otherwise the system bar is
        /// toggled.
        /// </summary>
        public void ShowProgress(bool visible = true, bool useBlank = false)
        {
            if (useBlank && m_blankProgressBar)
            {
                m_blankProgressBar.SetActive(visible);
            }
            else if(m_systemProgressBar)
            {
                m_systemProgressBar.SetActive(visible);
			}
        }
		public void FadeSet(float alpha)
		{
			if(m_fadeController)
			{
				m_fadeController.FadeSet(alpha);
			}
		}

        /// <summary>
        /// Without a fade controller the callback runs at once, so the caller's flow still
        /// continues; FadeOut and FadeCall do the same.
        /// </summary>
        public void FadeIn(float duration = 1.0f, Action action = null)
        {
            if( m_fadeController )
            {
                m_fadeController.FadeIn(duration, action);
			}
			else if( null != action )
			{
				action();
			}
        }

        public void FadeOut(float duration = 1.0f, Action action = null)
        {
			if( m_fadeController )
			{
                m_fadeController.FadeOut(duration, action);
			}
			else if( null != action )
			{
				action();
			}
        }
        public void FadeCall(Action action, float duration = 0.5f)
        {
			if( m_fadeController )
			{
				m_fadeController.FadeCall(action, duration);
			}
			else if( null != action )
			{
				action();
			}
        }

        void Update()
        {

            // Unity also reports the Android back button as Escape. The top popup closes only if
            // its m_closeByBackkey allows, and a locked popup absorbs the key. With no popups, the
            // current Hud's Back gets the first chance, and a true result consumes the key;
            // otherwise Quit opens.
            if(UnityEngine.Input.GetKeyDown(KeyCode.Escape))
            {
                Log.Trace("Input escape: " + m_popupLayerStack.Count);

                if(0 < m_popupLayerStack.Count)
                {
    				UILayer layer = m_popupLayerStack[m_popupLayerStack.Count-1];

    				if(layer.m_closeByBackkey)
                    {
    					layer.Close();
                    }
    				else
    				{
    					Log.Trace("lockedlayer - " + layer.name);
    				}
                }
                else
                {
                    if(m_curHudLayer)
                    {
                        Log.Trace("Backey process - hud: " + m_curHudLayer.name);
                        if(m_curHudLayer.Back())
                        {
                            return;
                        }
                    }

                    Open("Quit");
                }
            }            
        }
	}
}
