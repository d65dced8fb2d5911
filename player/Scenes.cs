// The game's two scenes, built in code as the Unity player would load them: only the objects and values the
// scripts read, with prefab instances where a scene holds prefabs.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Host;
using UnityEngine.UI;
using DORRATO.UI;
using NorlaZa.AlviRix.PBrick;

namespace BBreaker.Start
{
	/// <summary>
	/// Register gives the engine one builder per Scene index, so loading index 0 runs BuildIntro
	/// and index 1 runs BuildMain.
	/// </summary>
	public static class Scenes
	{
		public static void Register()
		{
			Engine.RegisterScene((int)Scene.Intro, BuildIntro);
			Engine.RegisterScene((int)Scene.Main, BuildMain);
		}

		/// <summary>
		/// Creates a named object holding T and returns T. When T is a Transform type, the object's
		/// own transform is T and GetComponent finds it. Otherwise the object gets a RectTransform
		/// for UI use and T is added. Activity is set before parenting, and SetParent with false
		/// keeps local position, rotation and scale.
		/// </summary>
		private static T Add<T>(string name, Transform parent, bool active = true) where T : Component
		{
			GameObject go = typeof(Transform).IsAssignableFrom(typeof(T)) ? new GameObject(name, typeof(T)) : new GameObject(name, typeof(RectTransform));
			go.SetActive(active);
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		private static void BuildIntro()
		{
			// The system managers live in the Intro scene and keep themselves across the load.
			string settings = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Settings");
			// The prefabs are loaded by each json file's name in ordinal order, so they wake in
			// the same order on every run. Directory.GetFiles does not guarantee an order.
			foreach (string file in Directory.GetFiles(settings, "*.json").OrderBy(f => f, System.StringComparer.Ordinal))
			{
				GameObject prefab = Resources.Load<GameObject>("Settings/" + Path.GetFileNameWithoutExtension(file));
				// Resetting the name drops the "(Clone)" suffix that Instantiate adds.
				Object.Instantiate(prefab).name = prefab.name;
			}

			Canvas canvas = Add<Canvas>("Canvas", null);
			Transform ui = canvas.transform;
			// IntroScene is a root object of its own; its UI fields point at children of the
			// canvas.
			IntroScene intro = Add<IntroScene>("IntroScene", null);
			intro.m_ciCanvas = Add<CanvasGroup>("CI", ui);
			intro.m_loadingSlider = Add<Slider>("LoadingSlider", ui);
			intro.m_loadingText = Add<Text>("LoadingText", intro.m_loadingSlider.transform);
			intro.m_fadeImage = Add<Image>("Fade", ui);
			intro.m_dummyForAtlas = Add<Transform>("DummyForAtlas", ui, false).gameObject;
			intro.m_audioSource = intro.gameObject.AddComponent<AudioSource>();
		}

		private static void BuildMain()
		{
			Camera camera = Add<Camera>("Main Camera", null);
			camera.orthographic = true;
			// An orthographic size is half the view height, so 9.6 shows 19.2 world units top to
			// bottom.
			camera.orthographicSize = 9.6f;
			camera.transform.position = new Vector3(0f, 0f, -10f);
			camera.gameObject.AddComponent<CameraShake>();

			EventSystem eventSystem = Add<EventSystem>("EventSystem", null);

			// The manager, Canvas, raycaster and scaler share one object, so canvas.transform is
			// the UI root.
			UIManager ui = Add<UIManager>("UI", null);
			GameObject canvas = ui.gameObject;
			canvas.AddComponent<Canvas>();
			canvas.AddComponent<GraphicRaycaster>();
			canvas.AddComponent<CanvasScaler>();
			ui.m_camera = camera;
			ui.m_eventSystem = eventSystem;
			ui.m_rootLayer = Add<RectTransform>("Root", canvas.transform);
			ui.m_hudLayer = Add<RectTransform>("Hud", ui.m_rootLayer);
			ui.m_popupLayer = Add<RectTransform>("Popup", ui.m_rootLayer);
			ui.m_popupStorage = Add<RectTransform>("PopupStorage", canvas.transform);
			ui.m_blankProgressBar = Add<RectTransform>("BlankProgress", canvas.transform).gameObject;
			ui.m_systemProgressBar = Add<RectTransform>("SystemProgress", canvas.transform).gameObject;
			ui.m_fadeController = Add<FadeImage>("Fade", canvas.transform);
			ui.m_fadeController.gameObject.AddComponent<Image>();
			// A single config: 0.5625 is 9 divided by 16.
			ui.m_ratioConfigs = new[]
			{
				new UIManager.RatioConfig { m_comment = "9:16", m_ratio = 0.5625f, m_canvasScalerMatch = 0f, m_boardScale = 1f, m_availableTopBanner = true },
			};
			FloatingDigitDriver digits = Add<FloatingDigitDriver>("FloatingDigits", null);
			digits.m_digitPrefab = Resources.Load<GameObject>("Prefab/FloatingDigit");
			digits.m_textPrefab = Resources.Load<GameObject>("Prefab/FloatingText");

			// The board wakes before MainScene, which parks it until a play subscene starts.
			BrickPlayBoard board = Object.Instantiate(Resources.Load<BrickPlayBoard>("Prefab/PlayBoard"));
			MainScene main = Add<MainScene>("MainScene", null);
			main.m_devIndicator = Add<Transform>("DevIndicator", main.transform).gameObject;
			// The play subscenes below receive this same board through main.m_playBoard.
			main.m_playBoard = board;

			SubsceneManager subscenes = Add<SubsceneManager>("Subscenes", main.transform);
			main.m_subsceneManager = subscenes;
			// Each subscene's m_name is its object name. All three play subscenes use the "Play"
			// HUD.
			AddSubscene<IntroSubscene>(subscenes, "intro", "Intro");
			AddSubscene<LobbySubscene>(subscenes, "Lobby", "Lobby");
			AddPlay<StagePlaySubscene>(subscenes, "StagePlay", main.m_playBoard, LevelData.Mode.Stage);
			AddPlay<ClassicPlaySubscene>(subscenes, "ClassicPlay", main.m_playBoard, LevelData.Mode.Classic);
			AddPlay<HyperPlaySubscene>(subscenes, "100BallPlay", main.m_playBoard, LevelData.Mode.Ball100);
		}

		/// <summary>
		/// Adds a subscene as a child of the manager and sets its name and HUD name. It returns the
		/// subscene so callers can set more fields.
		/// </summary>
		private static T AddSubscene<T>(SubsceneManager manager, string name, string hud) where T : Subscene
		{
			T subscene = Add<T>(name, manager.transform);
			subscene.m_name = name;
			subscene.m_hudName = hud;
			return subscene;
		}

		/// <summary>
		/// The play subscenes differ only in their type and LevelData.Mode and share one board.
		/// </summary>
		private static void AddPlay<T>(SubsceneManager manager, string name, BrickPlayBoard board, LevelData.Mode mode) where T : PlaySubscene
		{
			T play = AddSubscene<T>(manager, name, "Play");
			play.m_playBoard = board;
			play.m_playMode = mode;
		}
	}
}
