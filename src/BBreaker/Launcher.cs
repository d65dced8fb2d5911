/*
 * Runs a ball launcher as a named-state machine. It builds a set of pooled balls at a deploy spot,
 * waits for a touch, aims while the touch is dragged, fires the active balls one at a time, and
 * then waits until every fired ball has dropped. Balls move between lists: a reuse pool, the
 * active set that is fired, extra balls gained during a shot that join on the next turn, and
 * temporary bonus balls that are removed again at recovery. The first ball to drop places an
 * indicator, and the indicator's x becomes the next launch position. Initialize must run before
 * any ball is created, because new balls are parented under the board's ball layer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using DORRATO;
using DORRATO.Generic;
using DORRATO.Sound;
using UI = DORRATO.UI;
using Sound = DORRATO.Sound;


namespace BBreaker
{
/// <summary>
/// Instance is set in Awake and cleared in OnDestroy. States are registered in PreInitialize and
/// entered through the base class's SetState.
/// </summary>
public class Launcher : StateMachine
{
	//-------------------------------------------------------------------------
	public delegate void RecoveryCompletedCallback();
	public delegate void ActivateSpeedUpCallback();
	//-------------------------------------------------------------------------
	public const string STATE_PREPARE    = "prepare";
	/// <summary>
	/// This class itself only moves from standby to aiming, launching, recovery and wait, and from
	/// aiming back to standby. It never enters prepare itself and never leaves wait.
	/// </summary>
	public const string STATE_STANDBY    = "standby";
	public const string STATE_AIMING     = "aiming";
	public const string STATE_LAUNCHING  = "launching";
	public const string STATE_RECOVERY   = "recovery";
	public const string STATE_WAIT       = "wait";
	//-------------------------------------------------------------------------
	public float m_maxAngle = 85.0f;

	/// <summary>
	/// Child placed one ball radius above the launcher. Its rotation holds the aim angle, and its
	/// world position is where balls are fired and where new balls appear.
	/// </summary>
	public Transform   m_spawnTransform;
	public SpriteRenderer m_ballRenderer;
	public Sprite      m_defaultSprite;
	public Sprite      m_powerSprite;
	public Sprite      m_reflectSprite;

	[Header( "Input" )]
	public Guider      m_guider;
	public LayerMask   m_touchLayerMask;

	[Header( "Vfx" )]
	public ParticleSystem m_addBallFxPrefab;
	public ParticleSystem m_powerUpFxPrefab;
	public ParticleSystem m_reflectFxPrefab;

	[Header( "Audio" )]
	public Sfx m_fireSfx;
	//-------------------------------------------------------------------------
	private Ball.Ability m_ballAbility = Ball.Ability.None;

	/// <summary>
	/// Hidden balls kept for reuse. CreateBall takes from the end of this list before it
	/// instantiates anything new.
	/// </summary>
	private List<Ball> m_pool = new List<Ball>();
	/// <summary>
	/// Balls fired each turn, in firing order. Element 0 is also the reference ball used for the
	/// radius and by the guider.
	/// </summary>
	private List<Ball> m_activeBalls = new List<Ball>();
	/// <summary>
	/// Balls gained during a shot. They wait as dummies on the launch line and join the active list
	/// only in ApplyAdditionalBall.
	/// </summary>
	private List<Ball> m_additionalBalls = new List<Ball>();

	/// <summary>
	/// Recovery is finished once these two lists have equal counts.
	/// </summary>
	private List<Ball> m_firedBalls = new List<Ball>();
	private List<Ball> m_droppedBalls = new List<Ball>();
	/// <summary>
	/// Bonus balls that are also in the active list. CleanupInvalidBalls returns them to the pool
	/// when the turn is recovered.
	/// </summary>
	private List<Ball> m_temporaryBalls = new List<Ball>();

	//-------------------------------------------------------------------------
	private bool m_isFirstAiming;

	/// <summary>
	/// Index of the next active ball to fire. AvailableBallCount also uses it as the count of balls
	/// already fired.
	/// </summary>
	private int  m_ballSpawnIndex;
	/// <summary>
	/// Counts down between shots in OnUpdateLaunching.
	/// </summary>
	private int  m_fireTrigger;
	private bool m_fireToggle;

	private static Launcher s_instance;
	//-------------------------------------------------------------------------
    public static Launcher Instance
    {
	    get{ return s_instance; }
    }
	//-------------------------------------------------------------------------
	public bool UseRandomDeploy {
		get;
		set;
	}
	//-------------------------------------------------------------------------
	// 랜덤 발사 배치 테이블 
	//-------------------------------------------------------------------------
	public float[] m_randomDeployTables;
	//-------------------------------------------------------------------------
	public float BallRadius {
		get{
			// Only valid after InitBall has set the reference ball.
			return m_refCurrentBall.m_radius;
		}
	}

	public bool IsStandby {
		get;
		private set;
	}

	public bool IsAiming {
		get;
		private set;
	}

	public int MaxBall {
		get{
			// Includes any temporary bonus balls until they are removed at recovery.
			return m_activeBalls.Count;
		}
	}

	public int AvailableBallCount {
		get{
			// Gives the balls not yet fired this turn. For example, 20 active with 5 fired gives
			// 15.
			return m_activeBalls.Count - m_ballSpawnIndex;
		}
	}

	public int RecoveredBallCount {
		get{
			return m_droppedBalls.Count;
		}
	}

	public bool IsSpeedUP {
		get{
			// Compares the dropped count against the active count times the configured rate,
			// truncated. With 20 balls and a rate of 0.5, 10 dropped balls is enough.
			return (int)( m_activeBalls.Count * SystemBehaviour<Configure>.Instance.m_ballForceRecoveryRate ) <= m_droppedBalls.Count;
		}
	}

	private bool IsAllDropped {
		get{
			// Counts only, so this is also true when nothing has been fired.
			return m_firedBalls.Count == m_droppedBalls.Count;
		}
	}
	//-------------------------------------------------------------------------
	private BrickPlayBoard m_board;
	private Transform m_transform;

	private bool      m_touched;

	private Transform m_parentTransform;

	private RaycastHit m_raycastHit = new RaycastHit();

	/// <summary>
	/// Local position captured in Awake, used as the default deploy spot in OnEnterPrepare.
	/// </summary>
	private Vector3   m_deployedPosition;
	/// <summary>
	/// World position captured on entering aiming, which RestorePosition returns to.
	/// </summary>
	private Vector3   m_storedPosition;
	//-------------------------------------------------------------------------
	private Vector3 GetBallSpawnPosition()
	{
		return m_spawnTransform.position;
	}
	//-------------------------------------------------------------------------
	private Ball CreateBall()
	{
		Ball ball;

		// Pooled balls keep the drop handler they got when first created, so only new instances
		// need it attached.
		if ( 0 < m_pool.Count ) {
			ball = m_pool[m_pool.Count-1];
			m_pool.RemoveAt( m_pool.Count-1 );
		}
		else {
			ball = ObjectPoolManager.InstantiateWithPool<Ball>( m_ballPrefab );
			ball.transform.parent = m_parentTransform;
			ball.transform.localScale = Vector3.one;
			ball.onDropped = OnDroppedBall;
		}

		// Every ball leaves here hidden, at the spawn point and attached to the board. Callers
		// show or fire it.
		ball.transform.position = GetBallSpawnPosition();
		ball.gameObject.SetActive( false );
		ball.AttachTo( m_board, true, false );
		return ball;
	}
	//-------------------------------------------------------------------------
	public void SetBallAbility( Ball.Ability ability )
	{
		// Only PowerUp and Reflect play an effect. Any other value just shows the default sprite.
		GameObject fxObj = null;
		switch( ability ) {
			case Ball.Ability.PowerUp: fxObj = m_powerUpFxPrefab.gameObject;
									   m_ballRenderer.sprite = m_powerSprite;
									   break;
			case Ball.Ability.Reflect: fxObj = m_reflectFxPrefab.gameObject;  
									   m_ballRenderer.sprite = m_reflectSprite;
									   break;
			default: m_ballRenderer.sprite = m_defaultSprite;
					 break;
		}
		if ( fxObj ) {
			GameObject particle = ObjectPoolManager.InstantiateWithPool( fxObj );
			particle.transform.SetParent( m_spawnTransform );
			particle.transform.localScale = Vector3.one;
			particle.transform.localPosition = Vector3.zero;
		}

		// The stored ability is applied to each ball as it is fired and goes back to None in
		// RecoveryCompleted.
		m_ballAbility = ability;
	}
	//-------------------------------------------------------------------------
	private void ResetBallAbility()
	{
		// Clears abilities on the active balls and the preview sprite.
		m_ballAbility = Ball.Ability.None;

		m_ballRenderer.sprite = m_defaultSprite;
		for ( int i=0; i<m_activeBalls.Count; ++i ) {
			m_activeBalls[i].ResetAbility();
		}
	}
	//-------------------------------------------------------------------------
	private void CleanupBalls()
	{
		// Hands pooled and active balls back to the object pool manager. OnDisable runs
		// CleanupInvalidBalls first, so temporary balls are already in the pool and are released
		// here too.
		m_firedBalls.Clear();
		m_droppedBalls.Clear();

		if ( 0 < m_pool.Count ) {
			for ( int i=0; i<m_pool.Count; ++i ) {
				ObjectPoolManager.DestroyWithPool( m_pool[i] );
			}
			m_pool.Clear();
		}

		if ( 0 < m_activeBalls.Count ) {
			for ( int i=0; i<m_activeBalls.Count; ++i ) {
				m_activeBalls[i].ResetAbility();
				m_activeBalls[i].Inactivate();
				ObjectPoolManager.DestroyWithPool( m_activeBalls[i] );
			}
			m_activeBalls.Clear();
		}
	}
	//-------------------------------------------------------------------------
	private Vector3 BallDeployOffset()
	{
		// Lifts the spawn point so a ball resting on it touches the launcher base.
		return new Vector3( 0.0f, m_refCurrentBall.m_radius, 0.0f );
	}
	//-------------------------------------------------------------------------
	public GameObject m_ballPrefab;
	public void SetBallPrefab( GameObject prefab )
	{
		// Setting the same prefab does nothing. A new prefab releases all pooled and active balls
		// so later CreateBall calls build from it.
		if ( m_ballPrefab == prefab ) return;
		CleanupBalls();
		m_ballPrefab = prefab;
	}
	//-------------------------------------------------------------------------
	private Ball m_refCurrentBall;
	public void InitBall( int count )
	{
		// Appends to the active list. Clear moves earlier balls to the pool first, so they are
		// reused rather than kept.
		for ( int i=0; i<count; ++i ) {
			Ball ball = CreateBall();
			m_activeBalls.Add( ball );
		}
		// Needs at least one ball in the list, or this index access throws.
		m_refCurrentBall = m_activeBalls[0];

		m_ballRenderer.sprite = m_defaultSprite;
		m_spawnTransform.localPosition = BallDeployOffset();

		m_guider.SetBall( m_refCurrentBall );
		m_guider.transform.position = m_spawnTransform.position;
	}
	//-------------------------------------------------------------------------
	// 공 추가
	//-------------------------------------------------------------------------
	public void AddBall( int count, Vector3 position )
	{
		Vector3 deployPosition = position;
		deployPosition.y = m_spawnTransform.position.y;

		// Each ball starts as a visible dummy at the given point and slides down to the launch
		// line.
		for ( int i=0; i<count; ++i ) {
			Ball ball = CreateBall();
			m_additionalBalls.Add( ball );
			ball.gameObject.SetActive( true );
			ball.Inactivate( position );
			ball.SetDummy();
			// The slide time grows with height. For example, a point 5 units above the spawn takes
			// 5 × 0.12 = 0.6 seconds.
			float time = ( position.y - m_spawnTransform.position.y ) * 0.12f;
			ball.transform
				.DOMoveY( m_spawnTransform.position.y, time, false )
				.SetEase( Ease.OutQuad );
		}
	}
	//-------------------------------------------------------------------------
	// 임시 추가 공
	//-------------------------------------------------------------------------
	public void AddTemporaryBall( float growthRate, bool isSilent = false )
	{
		// The count is truncated, then raised to at least ADDBALL_MIN. For example, 20 balls at a
		// rate of 0.3 adds 6, while 3 balls at 0.3 gives 0 and so uses the minimum.
		int ballCount = (int)( m_activeBalls.Count * growthRate );
		ballCount = Mathf.Max( Configure.ADDBALL_MIN, ballCount );

		for ( int i=0; i<ballCount; ++i ) {
			Ball ball = CreateBall();
			m_activeBalls.Add( ball );
			m_temporaryBalls.Add( ball );
		}

		GameObject particle = ObjectPoolManager.InstantiateWithPool( m_addBallFxPrefab.gameObject );
		particle.transform.SetParent( m_spawnTransform );
		particle.transform.localScale = Vector3.one;
		particle.transform.localPosition = Vector3.zero;
		if ( !isSilent ) {
			Vector3 position = m_spawnTransform.position;
			position.x = 0.0f;
			SingletonBehaviour<UI.FloatingDigitDriver>.Instance.Activate( position, string.Format( "+{0}", ballCount ), Color.magenta, 1.0f );
		}
		// The indicator now shows the total, including the temporary balls.
		m_indicatorText.text = string.Format( "{0:n0}", m_activeBalls.Count );
	}
	//-------------------------------------------------------------------------
	// 원래 공에 추가 공 합산
	//-------------------------------------------------------------------------
	public void ApplyAdditionalBall()
	{
		// Additional balls are hidden and become regular active balls, so they are fired from the
		// next launch on.
		if ( 0 < m_additionalBalls.Count ) {
			for ( int i=0; i<m_additionalBalls.Count; ++i ) {
				Ball ball = m_additionalBalls[i];
				ball.transform.gameObject.SetActive( false );
				m_activeBalls.Add( ball );
			}
			m_additionalBalls.Clear();
		}

		m_indicatorText.text = string.Format( "{0:n0}", m_activeBalls.Count );
	}
	//-------------------------------------------------------------------------
	private void CollectDroppedBall( Ball ball, Vector2 dropPosition, float delay = 0.05f )
	{
		// When the ball finishes flying to the indicator, the label shows how many balls have
		// dropped so far.
		ball.Recovery( dropPosition, delay, () => {
			m_indicatorText.text = string.Format( "{0:n0}", m_droppedBalls.Count );
		} );
	}
	//-------------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		s_instance = this;
		m_transform = transform;

		// 최초 위치 저장
		m_deployedPosition = m_transform.localPosition;
	}
	//-------------------------------------------------------------------------
	private void OnDestroy()
	{
		s_instance = null;
	}
	//-------------------------------------------------------------------------
	protected override void PreInitialize()
	{
		base.PreInitialize();
		// States must exist before the base class can enter any of them.
		RegisterStates();
	}
	//-------------------------------------------------------------------------
	public void Initialize( BrickPlayBoard board )
	{
		m_board = board;
		// New balls are parented here, so CreateBall depends on this call.
		m_parentTransform = board.m_ballLayer;

		m_guider.Initialize();
	}
	//-------------------------------------------------------------------------
	private bool m_paused;
	private void OnEnable()
	{
		// Pause and Resume messages gate firing in OnUpdateLaunching.
		m_paused = false;
		EventMessenger.AddListener( Message.Resume, OnResume );
		EventMessenger.AddListener( Message.Pause, OnPause );
	}
	//-------------------------------------------------------------------------
	protected override void OnDisable()
	{
		// Temporary balls are moved into the pool before CleanupBalls releases the pool.
		CleanupInvalidBalls();
		CleanupBalls();

		EventMessenger.RemoveListener( Message.Pause, OnPause );
		EventMessenger.RemoveListener( Message.Resume, OnResume );

		base.OnDisable();
	}
	//-------------------------------------------------------------------------
	private void OnPause()
	{
		m_paused = true;
	}
	//-------------------------------------------------------------------------
	private void OnResume()
	{
		// An aim in progress when the game was paused is dropped back to standby, so a stale touch
		// cannot fire.
		if ( IsState( STATE_AIMING ) ) {
			SetState( STATE_STANDBY );
		}
		m_paused = false;
	}
	//-------------------------------------------------------------------------
	private float m_curAngle;
	private float CalcTouchAngle( Vector3 screenPosition )
	{
		// Converts the touch into the guider's local space and measures it from straight up. For
		// example, local (1,1) gives 45 − 90 = −45, and (−1,1) gives +45.
		Vector3 position = m_guider.transform.InverseTransformPoint( UI.UIManager.Camera.ScreenToWorldPoint( screenPosition ) );
		// A touch level with or below the guider keeps the previous angle.
		if ( 0.0f >= position.y ) 
			return m_curAngle;
		position.Normalize();
		return -90.0f + Mathf.Atan2( position.y, position.x ) * Mathf.Rad2Deg;
	}
	//-------------------------------------------------------------------------
	public void RestorePosition()
	{
		// Moves the launcher and the indicator back to where aiming began.
		m_indicatorGroup.position = m_storedPosition + BallDeployOffset();
		m_transform.position = m_storedPosition;
		ShowIndicator( m_indicatorGroup.localPosition );
	}

	//-------------------------------------------------------------------------
	// Recoverable Ball Indicator 관련
	//-------------------------------------------------------------------------
	[Header( "Ball Indicator" )]
	public Transform  m_indicatorGroup;
	public Transform  m_indicatorLine;
	public TMPro.TextMeshPro m_indicatorText;
	//-------------------------------------------------------------------------
	private void ShowIndicator(Vector3 position )
	{
		// When the indicator sits left of centre, the label goes to its right and the line is
		// mirrored, and the reverse on the right.
		m_indicatorGroup.gameObject.SetActive( true );
		m_indicatorGroup.localPosition = position;
		if( 0.0f > position.x ) {
			m_indicatorText.UpdateVertexData();
			m_indicatorText.transform.localPosition = new Vector3( 0.6f, 0.25f, 0.0f );
			m_indicatorLine.localScale = new Vector3( -1.0f, 1.0f, 1.0f );

		}
		else {
			m_indicatorText.UpdateVertexData();
			m_indicatorText.transform.localPosition = new Vector3( -0.6f, 0.25f, 0.0f );
			m_indicatorLine.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
		}

	}
	//-------------------------------------------------------------------------
	private void HideIndicator()
	{
		m_indicatorGroup.gameObject.SetActive( false );
	}
	//-------------------------------------------------------------------------
	private void OnDroppedBall( Ball ball, Vector3 dropPoint )
	{
		// Drops from balls that are not active are ignored, so each drop is counted at most once.
		if ( !ball.IsActive ) return;

		m_droppedBalls.Add( ball );

		// The indicator is hidden during a launch, so only the first drop of a turn takes this
		// branch. That ball is hidden right there, and its x becomes the next launch position.
		if ( !m_indicatorGroup.gameObject.activeSelf ) {
			Vector3 position = m_transform.parent.InverseTransformPoint( dropPoint );
			// Keeps the indicator within ±4.1 local units. For example, a drop at x = 5 is placed
			// at 4.1.
			position.x = Mathf.Max( -4.1f, position.x );
			position.x = Mathf.Min( position.x, 4.1f );

			ShowIndicator( new Vector3( position.x, m_spawnTransform.localPosition.y, 0.0f ) );
			ball.Inactivate();
			ball.transform.gameObject.SetActive( false );
			m_indicatorText.text = string.Format( "{0:n0}", m_droppedBalls.Count );
		}
		else {
			// Later balls are placed on the launch line at their drop x and then fly to the
			// indicator.
			ball.Inactivate( new Vector3( dropPoint.x, m_spawnTransform.position.y, 0.0f ) );
			CollectDroppedBall( ball, (Vector2)m_indicatorGroup.position, 0.05f );

			// Speed-up fires once enough balls have dropped, and only if the board has not already
			// activated it.
			if ( !m_board.IsActivatedSpeedUp && IsSpeedUP ) {
				SpeedUp();
			}
		}
	}
	//-------------------------------------------------------------------------
	// 회수되는 공 정리
	//-------------------------------------------------------------------------
	private void CleanupInvalidBalls()
	{
		// Removes this turn's bonus balls from the active set and pools them, so the next turn
		// fires the regular count.
		if ( 0 < m_temporaryBalls.Count ) {
			for ( int i=0; i<m_temporaryBalls.Count; ++i ) {
				var ball = m_temporaryBalls[i];
				m_activeBalls.Remove( ball );
				ball.gameObject.SetActive( false );
				m_pool.Add( ball );
			}
			m_temporaryBalls.Clear();
		}
	}
	//-------------------------------------------------------------------------
	// 회수 완료
	//-------------------------------------------------------------------------
	private void RecoveryCompleted()
	{
		// Restores normal time scale before anything else.
		Time.timeScale = 1.0f;

		// The next launch starts at the indicator's x, which is where the first ball dropped.
		m_transform.position = new Vector3( m_indicatorGroup.position.x, m_transform.position.y, 0.0f );
		m_ballSpawnIndex = 0;
		CleanupInvalidBalls();

		ResetBallAbility();

		m_firedBalls.Clear();
		m_droppedBalls.Clear();

		m_spawnTransform.rotation = Quaternion.identity;

		// Balls gained during the shot slide over to the new launch spot.
		for ( int i=0; i<m_additionalBalls.Count; ++i ) {
			m_additionalBalls[i].transform.DOMove( m_indicatorGroup.position, 0.3f, false );
		}

		// Shown even when no ball dropped, so the count label stays visible between turns.
		if ( !m_indicatorGroup.gameObject.activeSelf ) {
			m_indicatorGroup.gameObject.SetActive( true );
		}

		if ( null != onRecoveryCompleted ) {
			onRecoveryCompleted();
		}
	}
	//-------------------------------------------------------------------------
	public RecoveryCompletedCallback onRecoveryCompleted;
	public ActivateSpeedUpCallback onActivateSpeedUp;
	//-------------------------------------------------------------------------
	public void Clear()
	{
		// Puts time scale back and hides the aiming guide before the balls are pooled.
		Time.timeScale = 1.0f;

		m_guider.Inactive();

		// Unlike cleanup, balls are kept in the pool for reuse. The dropped, fired and temporary
		// lists are cleared with the active list, so IsAllDropped starts from zero.
		for ( int i=0; i<m_additionalBalls.Count; ++i ) {
			var ball = m_additionalBalls[i];
			ball.gameObject.SetActive( false );
			m_pool.Add( ball );
		}
		m_additionalBalls.Clear();

		for ( int i=0; i<m_activeBalls.Count; ++i ) {
			var ball = m_activeBalls[i];
			ball.gameObject.SetActive( false );
			m_pool.Add( ball );
		}
		m_firedBalls.Clear();
		m_droppedBalls.Clear();
		m_activeBalls.Clear();
		m_temporaryBalls.Clear();
	}
	//-------------------------------------------------------------------------
	protected void LateUpdate()
	{
		// A press starts aiming only in standby, when time is running, the UI is not covering the
		// touch and the ray hits the touch layer.
		if( IsStandby ) {
			if ( !m_touched && 0.0f < Time.timeScale && Input.GetMouseButtonDown( 0 ) ) {
				if ( !UI.UIManager.Instance.IsCoveredUI() ) {
					if( Physics.Raycast( UI.UIManager.Camera.ScreenPointToRay(Input.mousePosition), out m_raycastHit, Mathf.Infinity, m_touchLayerMask.value ) ) {
						m_touched = true;
						SetState( STATE_AIMING );
						SetAngle( CalcTouchAngle( Input.mousePosition ) );
					}
				}
			}
		}
		else if ( IsAiming ) {
			if ( m_touched ) {
				if ( Input.GetMouseButton( 0 ) ) {
					if ( !UI.UIManager.Instance.IsCoveredUI() ) {
						// Dragging below the spawn height cancels the aim and goes back to
						// standby.
						if ( UI.UIManager.Camera.ScreenToWorldPoint( Input.mousePosition ).y < m_spawnTransform.position.y ) {
							m_spawnTransform.rotation = Quaternion.identity;
							SetState( STATE_STANDBY );
							return;
						}
					}
					SetAngle( CalcTouchAngle( Input.mousePosition ) );
				}
				else if ( Input.GetMouseButtonUp( 0 ) ) {
					// Releasing the touch fires the volley.
					m_touched = false;
					SetState( STATE_LAUNCHING );
				}
			}
			else {
				// Aiming without an active touch returns to standby once the pointer is over the
				// touch layer.
				if( Physics.Raycast( UI.UIManager.Camera.ScreenPointToRay( Input.mousePosition ), out m_raycastHit, Mathf.Infinity, m_touchLayerMask.value ) ) {
					m_spawnTransform.rotation = Quaternion.identity;
					SetState( STATE_STANDBY );
				}
			}
		}
	}
	//-------------------------------------------------------------------------
	public bool SpeedUp()
	{
		// Returns false when the board already has speed-up. Otherwise it broadcasts and notifies
		// the owner, then returns true.
		if ( m_board.IsActivatedSpeedUp ) return false;

		EventMessenger.Broadcast( Message.SpeedUp, MessengerMode.DONT_REQUIRE_LISTENER );
		if ( null != onActivateSpeedUp ) {
			onActivateSpeedUp();
		}
		return true;
	}
	//-------------------------------------------------------------------------
	public void Recovery( bool immediately = false )
	{
		// The instant path snaps every active ball to the indicator, clears per-turn lists and
		// pools temporary balls. It does not enter the recovery state.
		if ( immediately ) {
			foreach ( Ball ball in m_droppedBalls ) {
				ball.CleanupRecovery();
			}
			m_droppedBalls.Clear();

			for ( int i=0; i<m_activeBalls.Count; ++i ) {
				Ball ball = m_activeBalls[i];
				if ( ball.IsActive ) ball.Inactivate( m_indicatorGroup.position );
			}
			m_ballSpawnIndex = 0;
			m_firedBalls.Clear();
			CleanupInvalidBalls();

			return;
		}

		// The animated path counts each ball still in play as dropped and flies it to the
		// indicator with a longer delay than a normal drop.
		if ( !IsState( STATE_RECOVERY ) ) {
			SetState( STATE_RECOVERY );
		}

		for ( int i=0; i<m_activeBalls.Count; ++i ) {
			Ball ball = m_activeBalls[i];
			if ( ball.IsActive ) {
				m_droppedBalls.Add( ball );
				ball.Inactivate();
				CollectDroppedBall( ball, (Vector2)m_indicatorGroup.position, 0.15f );
			}
		}
	}
	//-------------------------------------------------------------------------
	private void RegisterStates()
	{
		// Arguments are the name, then the update, enter and leave handlers. A null handler means
		// that phase does nothing.
		AddState( STATE_PREPARE, null, OnEnterPrepare, null );
		AddState( STATE_STANDBY, null, OnEnterStandby, OnLeaveStandby );
		AddState( STATE_AIMING,  null, OnEnterAiming, OnLeaveAiming );
		AddState( STATE_LAUNCHING, OnUpdateLaunching, OnEnterLaunching, OnLeaveLaunching );
		AddState( STATE_RECOVERY, OnUpdateRecovery, null, null );
		AddState( STATE_WAIT, null, null, null );
	}
	//-------------------------------------------------------------------------
	// Prepare
	//-------------------------------------------------------------------------
	private void OnEnterPrepare()
	{
		// The ball count is the level's starting balls plus its additional balls.
		InitBall( m_board.LevelData.m_initialBallCount + m_board.Level.m_additionalBalls );
		m_isFirstAiming = true;

		gameObject.SetActive( true );
		m_spawnTransform.rotation = Quaternion.identity;

		Vector3 deployPosition = m_deployedPosition;

		if ( UseRandomDeploy ) {
			// Random.Range with ints excludes the upper bound, so any entry of the table can be
			// picked.
			deployPosition.x = m_randomDeployTables[UnityEngine.Random.Range( 0, m_randomDeployTables.Length )];
		}

		m_transform.localPosition = deployPosition;
		m_spawnTransform.localPosition = BallDeployOffset();

		ShowIndicator( new Vector3( deployPosition.x, m_spawnTransform.localPosition.y, 0.0f ) );
	}

	//-------------------------------------------------------------------------
	// Standby (Waiting aiming)
	//-------------------------------------------------------------------------
	private void OnEnterStandby()
	{
		IsStandby = true;

		// The board's helper is shown only before the first launch of this preparation.
		if ( m_isFirstAiming ) {
			m_board.ActivateHelper();
		}
	}

	private void OnLeaveStandby()
	{
		IsStandby = false;
	}

	//-------------------------------------------------------------------------
	// Aiming
	//-------------------------------------------------------------------------
	private void SetAngle( float angle )
	{
		// Clamps to ±m_maxAngle. For example, −100 becomes −85 when the limit is 85.
		if ( m_maxAngle < Mathf.Abs( angle ) ) {
			if ( 0.0f > angle ) 
				angle = -m_maxAngle;
			else
				angle = m_maxAngle;
		}
		m_curAngle = angle;
		m_guider.SetGuideAngle( angle );
		m_spawnTransform.localRotation = Quaternion.Euler( new Vector3( 0.0f, 0.0f, angle ) );
	}

	private void OnEnterAiming()
	{
		IsAiming = true;

		m_guider.Activate();
		// Saved so RestorePosition can undo any move made during aiming.
		m_storedPosition = m_transform.position;
		EventMessenger.Broadcast( Message.StartAiming, MessengerMode.DONT_REQUIRE_LISTENER );
	}

	private void OnLeaveAiming()
	{
		IsAiming = false;
		m_touched = false;
		m_guider.Inactive();
	}

	//-------------------------------------------------------------------------
	// Launching
	//-------------------------------------------------------------------------
	private void OnEnterLaunching()
	{
		// Resets the firing counters and the per-turn lists. Firing starts on the first update
		// because the trigger is 0.
		m_isFirstAiming = false;
		m_fireToggle = true;
		m_fireTrigger = 0;
		m_ballSpawnIndex = 0;

		// Hiding the indicator lets the first ball that drops reposition it.
		HideIndicator();

		m_board.InactivateHelper();

		m_firedBalls.Clear();

		EventMessenger.Broadcast( Message.LaunchTheBall, MessengerMode.DONT_REQUIRE_LISTENER );
	}

	private bool OnUpdateLaunching( double elapsedTime )
	{
		// While paused, nothing advances.
		if ( !m_paused ) {
			if ( 0 == m_fireTrigger ) {
				// The check also covers an empty active list. In that case the index still
				// advances and launching ends straight away.
				if ( m_ballSpawnIndex < m_activeBalls.Count ) {
					var ball = m_activeBalls[m_ballSpawnIndex];
					ball.Activate( m_spawnTransform.position, new Vector3( 0, 0, m_guider.CurrentAngle ), Ball.Ability.None, 0 );
					ball.SetAbility( m_ballAbility, 1 );
					m_firedBalls.Add( ball );
					SystemBehaviour<Sound.SoundManager>.Instance.PlayFx( m_fireSfx );
				}

				m_ballSpawnIndex++;
				// The last shot sends LaunchCompleted and switches to recovery in the same update.
				if ( m_ballSpawnIndex >= m_activeBalls.Count ) {
					EventMessenger.Broadcast( Message.LaunchCompleted, MessengerMode.DONT_REQUIRE_LISTENER );
					SetState( STATE_RECOVERY );
				}

				// Set to 2 and then decremented to 1 below. The next update brings it to 0 and the
				// one after fires, so a ball is fired every second update.
				m_fireTrigger = 2;
			}

			m_fireTrigger--;
			m_fireToggle = !m_fireToggle;
		}
		return true;
	}

	private void OnLeaveLaunching()
	{
	}

	//-------------------------------------------------------------------------
	// 공 회수
	//-------------------------------------------------------------------------
	private bool OnUpdateRecovery( double elapsedTime )
	{
		// Checks only after half a second in this state, and completes once every fired ball has
		// dropped.
		if ( 0.5 < elapsedTime ) {
			if ( IsAllDropped ) {
				RecoveryCompleted();
				SetState( STATE_WAIT );
			}
			else {
				// Restarts the state's timer, so the next check waits another half second.
				ResetStateTime();
			}
		}
		return true;
	}
}
}
