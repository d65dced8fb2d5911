/*
 * Runs one brick-breaking board as a state machine that builds rows of pooled cells, scores their
 * destruction turn by turn and decides between another turn, success or failure. Prepare clears
 * the board, binds the Level and LevelData, builds the ten visible rows through BuildRowImplement
 * and enters the prepare state. Destroyed entities are hidden and queued during a turn; when the
 * launcher reports recovery, the end state commits them, scrolls down and builds a new top row,
 * while the reset state revives them and restores the turn's starting score. Cells are tracked
 * twice, by Entity.Id and by GameObject instance ID, so physics hits can be resolved from a
 * collider's GameObject. Score and phase live on the bound Level, so most members are valid only
 * between Prepare and ClearBoard.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using DORRATO;
using NorlaZa.AlviRix.PBrick;
using DORRATO.Generic;
using DORRATO.Sound;
using DORRATO.UI;

using Random = UnityEngine.Random;

namespace BBreaker
{
    public class BrickPlayBoard : StateMachine
    {
        /// <summary>
        /// State names registered in RegisterStates; STATE_PREPARE is also passed to the launcher
        /// by name in OnEnterPrepare.
        /// </summary>
        public const string STATE_PREPARE = "prepare";
        public const string STATE_READY = "ready";
        public const string STATE_START = "start";
        public const string STATE_END = "end";

        public const string STATE_BOMB = "bomb";
        public const string STATE_RESET = "reset";
        public const string STATE_CONTINUE = "continue";

        public const string STATE_SUCCESS = "success";
        public const string STATE_FAILED = "failed";
        public const string STATE_WAIT = "wait";

        #region -- inner type --

        /// <summary>
        /// A durability threshold paired with a color index; GetColorIndex picks the first entry
        /// whose threshold is above a given durability.
        /// </summary>
        public class ColorDefine
        {
            public int m_maxDurability;
            public int m_colorIndex;
        }

        #endregion
        #region -- delegate --

        /// <summary>
        /// Called for each field row to be built; a null return makes BuildRow build nothing and
        /// return -1. BuildInitialRows calls it without a null check, so it has to be assigned
        /// before Prepare.
        /// </summary>
        public delegate Level.Row BuildRowDelegate(int row);
        public BuildRowDelegate BuildRowImplement;

        /// <summary>
        /// Optional hook run on each built row, but only while the Level is not marked as stored.
        /// </summary>
        public delegate void VerifyRowDelegate(Level.Row row);
        public VerifyRowDelegate VerifyRowImplement;

        /// <summary>
        /// Receives the running total, the points just added and the current combo; prepare and
        /// reset send 0 as the added points to refresh the display.
        /// </summary>
        public delegate void UpdateScoreCallback(int totalScore, int additionalScore, int comboCount);
        public UpdateScoreCallback OnUpdateScoreCallback;

        #endregion
        #region -- events --

        #endregion
        #region -- public member variable --

        /// <summary>
        /// Rebuilt from scratch by UpdateColorDefine each time the durability range may have
        /// changed.
        /// </summary>
        public List<ColorDefine> m_colorDefineList = new List<ColorDefine>();

        public Transform m_baseTransform;
        public Transform m_effectGroup;
        public Transform m_cellLayer;
        public Transform m_ballLayer;

        public Launcher m_launcher;
        public ParticleSystem m_psSpeedUp;

        public GameObject m_destroyLineFxPrefab;

        public Transform m_vfxAnchor;
        public Transform m_launcherImplAnchor;

        public GameObject m_resetVisualFxPrefab;

        public AudioClip m_scrollDownSfx;
        public AudioClip m_failedSfx;

        public GameObject[] m_wallObjects;

        public ParticleSystem m_helperFx;
        public LineRenderer m_helperLine;

        public Projectile m_bombPrefab;

        #endregion
        #region -- private member variable --

        private Transform m_transform;

        /// <summary>
        /// Scale is computed once; later UpdateScaleAndPosition calls only move the board.
        /// </summary>
        private bool m_isInitializedScale = false;


        /// <summary>
        /// Keyed by Entity.Id and holds every attached cell, including ones destroyed this turn but
        /// not yet committed, which is what lets them be revived.
        /// </summary>
        private Dictionary<int, Cell> m_entities = new Dictionary<int, Cell>();
        /// <summary>
        /// Keyed by GameObject instance ID, not Entity.Id, so FindDestroyable can resolve a
        /// collider's GameObject; entries leave this map as soon as an entity is destroyed in play.
        /// </summary>
        private Dictionary<int, Destroyable> m_destroyableEntities = new Dictionary<int, Destroyable>();
        private List<Supporter> m_supporterList = new List<Supporter>();
        /// <summary>
        /// Subset of the supporters whose Warp component has the Out type; WarpOut picks its exit
        /// from this list.
        /// </summary>
        private List<Supporter> m_warpOutList = new List<Supporter>();

        /// <summary>
        /// Wall particle systems keyed by the wall GameObject's instance ID, filled in
        /// PreInitialize and read by OnHitWall.
        /// </summary>
        private Dictionary<int, ParticleSystem> m_wallParticles = new Dictionary<int, ParticleSystem>();

        private LevelData m_levelData;
        /// <summary>
        /// Money gathered from destroyed entities during the current turn; paid out in OnEnterEnd
        /// and dropped in OnEnterReset.
        /// </summary>
        private int m_addedMoney = 0;

        private Level m_level;

        /// <summary>
        /// Entities destroyed during the current turn; they are hidden but stay in m_entities until
        /// DestroyReservedEntities commits them or RevivalReservedEntities brings them back.
        /// </summary>
        private List<Entity> m_destroyedEntities = new List<Entity>();
        /// <summary>
        /// Launcher local position recorded in Awake and put back by ClearBoard.
        /// </summary>
        private Vector3 m_launcherPosition;
        /// <summary>
        /// Next base sort order handed to a moving cell; restarts at 0 in Prepare and grows by one
        /// per moving cell built.
        /// </summary>
        private int m_movingCellOrder;
        /// <summary>
        /// Set by ResetPhase and cleared on prepare and start; OnRecoveryCompleted reads it to
        /// choose between the reset and end states.
        /// </summary>
        private bool m_isResetMode;
        /// <summary>
        /// Score at the end of the last completed turn; OnEnterReset copies it back into Score to
        /// undo the current turn's points.
        /// </summary>
        private int m_storedScore;

        #endregion
        #region -- properties --

        /// <summary>
        /// Board-local position of slot column 0; each slot is one unit wide, so column 3 sits at x
        /// = -1.
        /// </summary>
        public float Left
        {
            get { return -4.0f; }
        }
        /// <summary>
        /// Board-local position of screen row 0; screen row 4 sits at y = -1.
        /// </summary>
        public float Bottom
        {
            get { return -5.0f; }
        }

        /// <summary>
        /// True from entering the start state until Inactivate.
        /// </summary>
        public bool IsPlaying
        {
            get; private set;
        }

        public Transform SafeTransform
        {
            get
            {
                if (!m_transform)
                {
                    m_transform = this.transform;
                }
                return m_transform;
            }
        }

        /// <summary>
        /// Falls back to the cached m_transform when no base transform is assigned, so scaling then
        /// applies to the board object itself.
        /// </summary>
        public Transform BaseTransform
        {
            get
            {
                if (!m_baseTransform)
                {
                    m_baseTransform = m_transform;
                }
                return m_baseTransform;
            }
        }

        public LevelData LevelData
        {
            get { return m_levelData; }
        }

        public Level Level
        {
            get { return m_level; }
        }

        /// <summary>
        /// Stored on the Level and raised by one on every ScrollDown.
        /// </summary>
        public int Phase
        {
            get { return m_level.m_phase; }
            private set { m_level.m_phase = value; }
        }

        public int Score
        {
            get { return m_level.m_score; }
            private set { m_level.m_score = value; }
        }

        /// <summary>
        /// Number of scoring destroys in the current turn; multiplies each brick's score and is
        /// reset to 0 on prepare, end and reset.
        /// </summary>
        public int ComboCount
        {
            get; private set;
        }

        /// <summary>
        /// Tracks whether Time.timeScale has been raised by OnActivateSpeedUp, so the speed-up is
        /// switched on and off only once.
        /// </summary>
        public bool IsActivatedSpeedUp
        {
            get; set;
        }

        /// <summary>
        /// When false, IsClear and CheckPlayResult treat the board as cleared, and PrepareNextWave
        /// does not scroll.
        /// </summary>
        public bool EnableScroll
        {
            get; set;
        }

        #endregion
        #region -- virtual methods --

        /// <summary>
        /// Registers the states before anything can call SetState, then maps each wall object that
        /// carries a ParticleSystem by instance ID; a wall listed twice would make Dictionary.Add
        /// throw.
        /// </summary>
        protected override void PreInitialize()
        {
            base.PreInitialize();

            RegisterStates();

            for (int i = 0; i < m_wallObjects.Length; ++i)
            {
                ParticleSystem ps = m_wallObjects[i].GetComponent<ParticleSystem>();
                if (null != ps)
                {
                    m_wallParticles.Add(m_wallObjects[i].GetInstanceID(), ps);
                }
            }
        }

        /// <summary>
        /// Hooks the launcher's recovery and speed-up callbacks, records the launcher's starting
        /// local position for ClearBoard, and starts with the helper hidden and the speed-up
        /// particles stopped.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_transform = this.transform;

            m_launcher.onRecoveryCompleted += OnRecoveryCompleted;
            m_launcher.onActivateSpeedUp += OnActivateSpeedUp;
            m_launcherPosition = m_launcher.transform.localPosition;

            InactivateHelper();

            if (m_psSpeedUp)
            {
               m_psSpeedUp.Stop();
            }
        }

        /// <summary>
        /// Clears the board before the base class handles the disable, so pooled cells are returned
        /// whenever the board is disabled.
        /// </summary>
        protected override void OnDisable()
        {
            CleanUp();
            base.OnDisable();
        }
        #endregion
        #region -- public mehtods --

        public void CleanUp()
        {
            ClearBoard();
        }

        /// <summary>
        /// Activates only entities that are inactive; Remove3LineImpl calls it before destroying
        /// lines.
        /// </summary>
        public void Activate()
        {
            foreach (var kv in m_entities)
            {
                if (!kv.Value.IsActive)
                {
                    kv.Value.Activate();
                }
            }
        }

        /// <summary>
        /// Stops play, deactivates every registered entity and asks the launcher to recover with
        /// true; used when entering success or failure.
        /// </summary>
        public void Inactivate()
        {
            IsPlaying = false;
            foreach (var kv in m_entities)
            {
                kv.Value.Inactivate();
            }

            m_launcher.Recovery(true);
        }

        /// <summary>
        /// Unregisters an entity from both maps and returns true only if it was registered by Id,
        /// which is the signal callers use before returning it to the pool. Supporter lists are not
        /// touched here.
        /// </summary>
        private bool DestroyEntity(Entity entity)
        {
            if (m_entities.ContainsKey(entity.Id))
            {
                if (entity is Destroyable)
                {
                    m_destroyableEntities.Remove(entity.gameObject.GetInstanceID());
                }
                m_entities.Remove(entity.Id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the board to the reference rect every call, but scales only on the first call. A
        /// positive m_boardScale from the ratio config is used as is; otherwise a positive
        /// canvas-scaler match gives ReferenceAspectRatio divided by the match, and failing both
        /// the current scales are multiplied by AspectRatio / ReferenceAspectRatio.
        /// </summary>
        public void UpdateScaleAndPosition(RectTransform refRectTransform)
        {
            SafeTransform.position = refRectTransform.position;

            if (!m_isInitializedScale)
            {
                var ratioConfig = SingletonBehaviour<UIManager>.Instance.CurrentRatioConfig;
                if (0.0f < SingletonBehaviour<UIManager>.Instance.CurrentRatioConfig.m_boardScale)
                {
                    float boardScale = SingletonBehaviour<UIManager>.Instance.CurrentRatioConfig.m_boardScale;

                    BaseTransform.localScale = Vector3.one * boardScale;
                    m_effectGroup.localScale = Vector3.one * boardScale;
                }
                else
                {
                    float scaleRate = SingletonBehaviour<UIManager>.Instance.AspectRatio / SingletonBehaviour<UIManager>.Instance.ReferenceAspectRatio;
                    
                    if (null != ratioConfig && 0.0f < ratioConfig.m_canvasScalerMatch)
                    {
                        // For example, a reference ratio of 0.5625 with a match of 0.5 gives a
                        // uniform scale of 1.125 for both the base and the effect group.
                        scaleRate = SingletonBehaviour<UIManager>.Instance.ReferenceAspectRatio / ratioConfig.m_canvasScalerMatch;

                        BaseTransform.localScale = Vector3.one * scaleRate;
                        m_effectGroup.localScale = Vector3.one * scaleRate;
                    }
                    else
                    {
                        // Here the base keeps its own local scale and the effect group starts from
                        // its lossy (world) scale, each multiplied by the rate, e.g. 0.5 / 0.5625
                        // ≈ 0.889.
                        BaseTransform.localScale = BaseTransform.localScale * scaleRate;
                        m_effectGroup.localScale = m_effectGroup.lossyScale * scaleRate;
                    }
                }

                Log.Trace("Update board scale: " + BaseTransform.localScale);
                m_isInitializedScale = true;
            }
        }
        #endregion
        #region -- protected member methods --

        #endregion
        #region -- private member methods --

        /// <summary>
        /// Attaches the cell to this board and registers it by Id; a repeated Id makes
        /// Dictionary.Add throw. Destroyables are also registered by instance ID for physics
        /// lookups.
        /// </summary>
        private void Attach(Cell entity, bool attachTo = false)
        {
            entity.AttachTo(this, true, attachTo);
            m_entities.Add(entity.Id, entity);
            if (entity is Destroyable)
            {
                m_destroyableEntities.Add(entity.gameObject.GetInstanceID(), entity as Destroyable);
            }
        }

        /// <summary>
        /// Returns null when the slot's cell type has no prefab; otherwise takes a pooled instance,
        /// places it on the cell layer, registers it and moves it to (column, row). Destroyables
        /// take the slot's durability, supporters join the supporter list, and Out-type warps also
        /// join the warp-out list.
        /// </summary>
        private Cell CreateCell(Level.Slot slot, int row, int column)
        {
            Cell prefab = Level.GetCellPrefab(slot.m_cell);
            if (null == prefab)
            {
                return null;
            }

            Cell cell = ObjectPoolManager.InstantiateWithPool<Cell>(prefab.gameObject);
            cell.Prepare(m_cellLayer);
            Attach(cell, false);
            cell.SetFieldPosition(column, row);
            
            if (cell is Destroyable)
            {
                (cell as Destroyable).SetDurability(slot.m_durability);
            }
            else if (cell is Supporter)
            {
                m_supporterList.Add(cell as Supporter);

                var warp = cell.GetComponent<BBreaker.Function.Warp>();
                if (null != warp && warp.m_warpType == BBreaker.Function.Warp.WarpType.Out)
                {
                    m_warpOutList.Add(cell as Supporter);
                }
            }
            return cell;
        }

        /// <summary>
        /// Builds one field row from BuildRowImplement and returns how many Destroyable cells it
        /// spawned, or -1 when the delegate gave no row. A row with only supporters returns 0,
        /// which BuildNewLine still counts as built.
        /// </summary>
        private int BuildRow(int fieldRow, int screenRow, bool isNewLine = false, float duration = 0.5f)
        {
            Level.Row row = BuildRowImplement(fieldRow);
            if (null == row)
            {
                return -1;
            }

            int countDestructableCell = 0;
            for (int col = 0; col < row.m_columns.Length; ++col)
            {
                // A cell value of 0 or below means no cell in this slot.
                if (0 >= row[col].m_cell)
                {
                    continue;
                }

                Cell cellPrefab = Level.GetCellPrefab(row[col].m_cell);
                if (null == cellPrefab)
                {
                    // The slot keeps -1 in place of a cell type that has no prefab, and nothing is
                    // spawned for it.
                    row[col].m_cell = -1;
                    continue;
                }

                Cell cell = CreateCell(row[col], fieldRow, col);
                if (null != cell)
                {
                    // A cell with m_ignoreScrollDown is spawned but its slot is zeroed and it is
                    // not placed in the level grid, so row-clear checks on the grid do not see it.
                    if (cell.m_ignoreScrollDown)
                    {
                        row[col].m_cell = 0;
                        row[col].m_durability = 0;
                    }
                    else
                    {
                        m_level.SetEntity(fieldRow, col, cell);
                    }

                    cell.ReferedSlot = row[col];
                    cell.OnSpawned();

                    if (cell.m_cellCategory == CellCategory.Moving)
                    {
                        // Moving cells get increasing base orders in build order, so the first
                        // moving cell gets 0, the next 1, and so on.
                        cell.SetBaseOrder(m_movingCellOrder, 10);
                        ++m_movingCellOrder;
                    }

                    if (cell is Destroyable)
                    {
                        countDestructableCell++;
                    }
                }
            }     

            // Rows loaded from a stored level skip verification; BuildInitialRows clears IsStored
            // afterwards, so rows built later are verified.
            if (!m_level.IsStored && null != VerifyRowImplement)
            {
                VerifyRowImplement(row);
            }
            return countDestructableCell;
        }

        /// <summary>
        /// Builds field row scrollPos + 9, the top of the ten visible rows; with scrollPos 4 this
        /// is row 13. Returns true whenever the delegate supplied a row.
        /// </summary>
        private bool BuildNewLine(float duration = 0.5f)
        {
            int row = m_level.m_scrollPos + 9;
            if (0 <= BuildRow(row, 9, true, duration))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds field rows scrollPos through scrollPos + 9 as screen rows 0 to 9, skipping
        /// negative field rows; with scrollPos -3 only rows 0 to 6 are built. Colors are computed
        /// once all rows exist.
        /// </summary>
        private void BuildInitialRows()
        {
            for (int i = 0; i < 10; ++i)
            {
                int row = m_level.m_scrollPos + i;
                if (0 <= row)
                {
                    BuildRow(row, i, false, 0.5f);
                }
            }
            UpdateColorDefine();
            m_level.IsStored = false;
        }

        /// <summary>
        /// Highest current durability among registered destroyables, or 0 when there are none.
        /// </summary>
        private int GetMaxDurability()
        {
            int maxDurability = 0;
            foreach (var kv in m_destroyableEntities)
            {
                var entity = kv.Value;
                maxDurability = Mathf.Max(maxDurability, entity.CurDurability);
            }
            return maxDurability;
        }

        /// <summary>
        /// Rebuilds one threshold per configured color type as ColorDivideRates[i] times the
        /// board's highest durability, truncated to int, then has every destroyable recolor itself.
        /// With a highest durability of 40 and a rate of 0.25 the threshold is 10.
        /// </summary>
        private void UpdateColorDefine()
        {
            m_colorDefineList.Clear();

            int maxDurability = GetMaxDurability();
            int divMaxDurability = GetMaxDurability() / SystemBehaviour<Configure>.Instance.GetMaxColorType();
            if (0 >= divMaxDurability)
            {
                divMaxDurability = 1;
            }

            int prevMaxDurability = divMaxDurability;

            for (int i = 0; i < SystemBehaviour<Configure>.Instance.GetMaxColorType(); ++i)
            {
                ColorDefine define = new ColorDefine();
                define.m_colorIndex = i;

                prevMaxDurability = (int)(LevelData.ColorDivideRates[i] * maxDurability);
                define.m_maxDurability = prevMaxDurability;
                m_colorDefineList.Add(define);
            }

            foreach (var kv in m_destroyableEntities)
            {
                kv.Value.UpdateColor();
            }
        }

        /// <summary>
        /// Returns the first index whose threshold exceeds the durability, or the last index when
        /// none does. With thresholds 10, 20, 40, durability 15 gives 1 and durability 40 gives 2;
        /// an empty list gives -1.
        /// </summary>
        public int GetColorIndex(int durability)
        {
            for (int i = 0; i < m_colorDefineList.Count; ++i)
            {
                if (durability < m_colorDefineList[i].m_maxDurability)
                {
                    return i;
                }
            }
            return m_colorDefineList.Count - 1;
        }

        /// <summary>
        /// Rows of level data still above the visible window: top row minus 9 minus scrollPos,
        /// clamped at 0. With a top row of 30 and scrollPos 15 this is 6.
        /// </summary>
        public int GetRemainedRows()
        {
            int lastDestructableRow = LevelData.GetTopRow() - 9 - m_level.m_scrollPos;
            lastDestructableRow = Mathf.Max(0, lastDestructableRow);
            return lastDestructableRow;
        }

        /// <summary>
        /// Scans down from scrollPos + FIELD_ROW - 3 to scrollPos, looking only at rows between 0
        /// and the level's top row; any non-clear row means no extra scroll. Otherwise an extra
        /// scroll is needed only when more than one row remains above the window.
        /// </summary>
        public bool NeedAdditionalScrollDown()
        {
            int topRow = LevelData.GetTopRow();

            for (int checkingRow = m_level.m_scrollPos + LevelData.FIELD_ROW - 3; m_level.m_scrollPos <= checkingRow; --checkingRow)
            {
                if (0 <= checkingRow && checkingRow <= topRow && !m_level[checkingRow].IsClear())
                {
                    return false;
                }
            }
            return 1 < GetRemainedRows();
        }

        /// <summary>
        /// Counts consecutive clear rows upward from scrollPos + 7, stopping at the first non-clear
        /// one and capping the result at 3. Rows below 0 or above the top row are neither counted
        /// nor allowed to stop the scan.
        /// </summary>
        public int CalculateAdditionalScrollCount()
        {
            int count = 0;
            int topRow = LevelData.GetTopRow();
            int startBuildBottomRow = 7;

            for (int checkingRow = m_level.m_scrollPos + startBuildBottomRow; checkingRow < m_level.m_scrollPos + LevelData.FIELD_ROW; ++checkingRow)
            {
                if (0 <= checkingRow && checkingRow <= topRow)
                {
                    if (!m_level[checkingRow].IsClear())
                    {
                        break;
                    }
                    ++count;
                }
            }
            return Mathf.Min(3, count);
        }

        /// <summary>
        /// ClearBoard nulls m_level and m_levelData, so the new ones are bound after it. The
        /// launcher is initialized and the rows built before the prepare state, so OnEnterPrepare
        /// reports the new Level's score.
        /// </summary>
        public void Prepare(LevelData levelData, Level level)
        {
            Log.Trace("Prepare playboard - mode: " + levelData.m_mode + ", level: " + levelData.m_levelIndex);

            ClearBoard();

            m_level = level;
            m_levelData = levelData;

            //-- init score
            m_storedScore = 0;
            ComboCount = 0;

            m_addedMoney = 0;
            m_movingCellOrder = 0;
            m_launcher.Initialize(this);

            // Build initial rows
            BuildInitialRows();

            SetState(STATE_PREPARE);
        }

        /// <summary>
        /// Empties the supporter and destroyed lists, clears and hides the launcher at its recorded
        /// position, and returns every registered entity to the pool. Entities queued in
        /// m_destroyedEntities are still in m_entities, so they are pooled here as well.
        /// </summary>
        public void ClearBoard()
        {
            Log.Trace("Clear Play board");

            m_warpOutList.Clear();
            m_supporterList.Clear();
            m_destroyedEntities.Clear();

            m_launcher.Clear();

            m_launcher.gameObject.SetActive(false);
            m_launcher.transform.localPosition = m_launcherPosition;

            m_level = null;
            m_levelData = null;
            
            if (0 < m_entities.Count)
            {
                foreach (var kv in m_entities)
                {
                    ObjectPoolManager.DestroyWithPool(kv.Value);
                }
                m_entities.Clear();
                m_destroyableEntities.Clear();
            }
        }

        /// <summary>
        /// Looks the GameObject up by instance ID, then tries its parent, so a collider on a direct
        /// child of a destroyable still resolves; returns null when neither is registered.
        /// </summary>
        public Destroyable FindDestroyable(GameObject go)
        {
            Destroyable destroyable = null;

            if (m_destroyableEntities.TryGetValue(go.GetInstanceID(), out destroyable))
            {
                return destroyable;
            }

            //--- search parent and check once more
            if (m_destroyableEntities.TryGetValue(go.transform.parent.gameObject.GetInstanceID(), out destroyable))
            {
                return destroyable;
            }
            return null;
        }

        /// <summary>
        /// Converts field coordinates to board-local ones by subtracting the scroll position,
        /// centering cells wider or taller than one slot. A 2x1 cell at x 3, y 5 with scrollPos 2
        /// lands at (-0.5, -2).
        /// </summary>
        public Vector3 GetPositionInBoard(Entity entity, int x, int y)
        {
            y -= m_level.m_scrollPos;
            if (entity is Cell)
            {
                Cell cell = entity as Cell;
                return new Vector3(Left + x + (cell.m_width - 1) * 0.5f, Bottom + y + (cell.m_height - 1) * 0.5f);
            }
            return new Vector3(Left + x, Bottom + y);
        }

        /// <summary>
        /// Takes screen coordinates; unlike GetPositionInBoard it does not subtract the scroll
        /// position.
        /// </summary>
        public Vector3 GetSlotPosition(int x, int y)
        {
            return new Vector3(Left + x, Bottom + y);
        }
        
        /// <summary>
        /// Spawns a pooled effect under the effect anchor at the given screen slot, with unit
        /// scale.
        /// </summary>
        public GameObject SpawnVfx(int x, int y, GameObject prefab)
        {
            GameObject go = ObjectPoolManager.InstantiateWithPool(prefab);
            go.transform.parent = m_vfxAnchor;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = GetSlotPosition(x, y);
            return go;
        }

        public GameObject SpawnVfx(GameObject prefab)
        {
            GameObject go = ObjectPoolManager.InstantiateWithPool(prefab);
            go.transform.parent = m_vfxAnchor;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            return go;
        }

        /// <summary>
        /// Walks backward so RemoveAt does not skip entries. A triggered supporter is always faded
        /// out and removed; an untriggered one is removed only when it sits at field row scrollPos
        /// + 1, and otherwise waits for a later turn.
        /// </summary>
        private void CleanupInvalidSupporters()
        {
            for (int i = m_supporterList.Count - 1; i >= 0; --i)
            {
                var supporter = m_supporterList[i];

                // If true -> trigger ending-effect and remove
                //       false -> wait next wave and will vanish if not triggered
                if (!supporter.IsTriggered)
                {
                    if (supporter.FieldPoint.y != m_level.m_scrollPos + 1)
                    {
                        continue;
                    }
                }
                supporter.Inactivate();
                supporter.FadeOut(0.5f, true);
                m_supporterList.RemoveAt(i);

                if (m_warpOutList.Contains(supporter))
                {
                    m_warpOutList.Remove(supporter);
                }
            }

        }

        /// <summary>
        /// Fades out and removes every supporter, then empties the warp-out list.
        /// </summary>
        private void CleanupAllSupporter()
        {
            for (int i = m_supporterList.Count - 1; i >= 0; --i)
            {
                var supporter = m_supporterList[i];
                {
                    supporter.Inactivate();
                    supporter.FadeOut(0.5f, true);
                    m_supporterList.RemoveAt(i);
                }
            }

            m_warpOutList.Clear();
        }

        /// <summary>
        /// Advances the phase and scroll position, lets each active cell move itself, then picks
        /// the sound by whether screen row 0 is occupied after the scroll, which is the row
        /// CheckPlayResult treats as failure.
        /// </summary>
        private void ScrollDown()
        {
            ++Phase;
            ++m_level.m_scrollPos;

            foreach (var kv in m_entities)
            {
                Cell cell = kv.Value;
                if (cell && cell.gameObject.activeSelf)
                {
                    cell.ScrollDown();
                }
            }
            if (!IsEmptyRow(0))
            {
                SystemBehaviour<SoundManager>.Instance.PlayFx(m_failedSfx);
            }
            else
            {
                SystemBehaviour<SoundManager>.Instance.PlayFx(m_scrollDownSfx);
            }
            EventMessenger.Broadcast(Message.ScrollDown);
        }

        /// <summary>
        /// Emits one particle on the wall that was hit, if that wall has a registered particle
        /// system.
        /// </summary>
        public void OnHitWall(GameObject wallObject)
        {
            ParticleSystem ps = null;
            if (m_wallParticles.TryGetValue(wallObject.GetInstanceID(), out ps))
            {
                ps.Emit(1);
            }
        }

        /// <summary>
        /// Called when the launcher finishes recovering; the reset flag set by ResetPhase decides
        /// whether the turn is undone or ended.
        /// </summary>
        private void OnRecoveryCompleted()
        {
            if (m_isResetMode)
            {
                SetState(STATE_RESET);
            }
            else
            {
                SetState(STATE_END);
            }            
        }

        /// <summary>
        /// Raises the global Time.timeScale, which also speeds up the WaitForSeconds delays used by
        /// the board's coroutines.
        /// </summary>
        private void OnActivateSpeedUp()
        {
            if (!IsActivatedSpeedUp)
            {
                if (m_psSpeedUp)
                {
                    m_psSpeedUp.Play();
                }

                Time.timeScale = Configure.SPEED_UP_TIME_SCALE;
                IsActivatedSpeedUp = true;
            }
        }
        
        private void OnInactivateSpeedUp()
        {
            if (IsActivatedSpeedUp)
            {
                if (m_psSpeedUp)
                {
                    m_psSpeedUp.Stop();
                }

                Time.timeScale = 1.0f;
                IsActivatedSpeedUp = false;
            }
        }

        /// <summary>
        /// Does nothing when there is no Out warp. A non-empty slot parameter on the entry warp
        /// selects the Out warp with the same parameter; otherwise, or with no match, one is picked
        /// at random. The chosen warp is marked triggered so CleanupInvalidSupporters removes it at
        /// the end of the turn.
        /// </summary>
        public void WarpOut(Ball ball, Cell inCell)
        {
            if (0 < m_warpOutList.Count)
            {
                Supporter outWarp = null;
                if (!string.IsNullOrEmpty(inCell.ReferedSlot.m_param))
                {
                    outWarp = m_warpOutList.Find(w => w.ReferedSlot.m_param == inCell.ReferedSlot.m_param);
                }

                if (null == outWarp)
                {
                    outWarp = m_warpOutList[Random.Range(0, m_warpOutList.Count)];
                }
                outWarp.IsTriggered = true;
                
                // Random.Range(-1, 1) scaled by 360 gives a direction value anywhere from -360 to
                // 360.
                float angle = 360.0f * Random.Range(-1.0f, 1.0f);

                ball.SetPosition(outWarp.transform.position);
                ball.SetDirection(angle);

                outWarp.PlayHitAnimation();
            }
        }

        /// <summary>
        /// Commits the turn's deferred destroys, newest first: supporters leave both supporter
        /// lists, and an entity goes back to the pool only if DestroyEntity still found it
        /// registered.
        /// </summary>
        private void DestroyReservedEntities()
        {
            for (int i = m_destroyedEntities.Count - 1; i >= 0; --i)
            {
                // WARNING: if it needs void DestroyEntitiy(Entity entity), only need to destroy. no need to prepare to be destroy
                var entity = m_destroyedEntities[i];
                if (entity is Supporter)
                {
                    var supporter = entity as Supporter;
                    if (m_supporterList.Contains(supporter))
                    {
                        m_supporterList.Remove(supporter);
                    }

                    if (m_warpOutList.Contains(supporter))
                    {
                        m_warpOutList.Remove(supporter);
                    }
                }

                if (DestroyEntity(entity))
                {
                    ObjectPoolManager.DestroyWithPool(entity);
                }
            }
            m_destroyedEntities.Clear();
        }

        /// <summary>
        /// Undoes the deferred destroys of the current turn. Supporters go back into the supporter
        /// list and destroyables into the destroyable map, but out-warps are not re-added to the warp list.
        /// </summary>
        private void RevivalReservedEntities()
        {
            for (int i = m_destroyedEntities.Count - 1; i >= 0; --i)
            {
                var entity = m_destroyedEntities[i];
                if (entity is Supporter)
                {
                    (entity as Supporter).FadeIn(0.5f, true);
                    m_supporterList.Add(entity as Supporter);
                }
                if (entity is Destroyable)
                {
                    m_destroyableEntities.Add(entity.gameObject.GetInstanceID(), entity as Destroyable);
                }
                // OnDestroyedEntity hid the object, so it is both reactivated and shown again.
                entity.Activate();
                entity.gameObject.SetActive(true);
            }

            // Entities were never removed from m_entities, so every one of them, revived or not,
            // is asked to restore its state.
            foreach (var kv in m_entities)
            {
                kv.Value.RestoreState();
            }

            m_destroyedEntities.Clear();
        }

        /// <summary>
        /// Clears the entity's field slot first. An inactive entity is unregistered at once and the
        /// DestroyEntity result is returned; an active one is queued for the end of the turn, its
        /// rewards are applied, and false is returned.
        /// </summary>
        public bool OnDestroyedEntity(Entity entity)
        {
            m_level.Clear(entity.FieldPoint);

            if (!entity.IsActive)
            {
                return DestroyEntity(entity);
            }            
            m_destroyedEntities.Add(entity);

            // Update score
            int value = entity.GetValue(ProviderType.Score);
            if (0 < value)
            {
                ComboCount++;
                // Each scoring destroy raises the combo first, so the third scoring destroy in a
                // turn with a value of 2 adds SCORE_PER_BRICK × 2 × 3.
                int colScore = Configure.SCORE_PER_BRICK * value * ComboCount;
                Score += colScore;

                if (null != OnUpdateScoreCallback)
                {
                    OnUpdateScoreCallback(Score, colScore, ComboCount);
                }

                SingletonBehaviour<FloatingDigitDriver>.Instance.Activate(entity.transform.position, colScore, Color.yellow);
            }

            // Update balls
            value = entity.GetValue(ProviderType.Life);
            if (0 < value)
            {
                // A Life value adds that many balls to the launcher at the entity's position.
                m_launcher.AddBall(value, entity.transform.position);
            }

            // Update Money
            value = entity.GetValue(ProviderType.Money);
            if (0 < value)
            {
                m_addedMoney += value;
                SingletonBehaviour<FloatingDigitDriver>.Instance.Activate(entity.transform.position, value, Color.cyan);
            }

            // Leaving the destroyable map keeps bombs and FindDestroyable off the hidden entity,
            // while m_entities still holds it for a possible reset.
            m_destroyableEntities.Remove(entity.gameObject.GetInstanceID());
            entity.gameObject.SetActive(false);
            return false;
        }

        /// <summary>
        /// Takes a screen row, offset by the scroll position into a field row.
        /// </summary>
        private bool IsEmptyRow(int row)
        {
            return m_level.IsClear(m_level.m_scrollPos + row);
        }

        /// <summary>
        /// True when screen row 1 is occupied, one scroll away from the row that fails the level.
        /// </summary>
        public bool IsWarning()
        {
            return !IsEmptyRow(1);
        }

        private void CleanupPhase()
        {
            if (IsActivatedSpeedUp)
            {
                OnInactivateSpeedUp();
            }
        }

        public Level.Slot GetSlot(int row, int col)
        {
            return m_level.GetSlot(row, col);
        }

        /// <summary>
        /// Takes column then row, while Level.GetSlot takes row then column.
        /// </summary>
        private Destroyable GetDestroyable(int col, int row)
        {
            Level.Slot slot = m_level.GetSlot(row, col);
            if (slot.m_entity && slot.m_entity is Destroyable)
            {
                return slot.m_entity as Destroyable;
            }
            return null;
        }

        /// <summary>
        /// Damages a destroyable without ever finishing it: only durability above 1 is hit, and the
        /// power is cut to durability - 1. Durability 5 with power 7 takes 4 and is left at 1;
        /// durability 1 is not hit.
        /// </summary>
        public void Hit(int col, int row, int power)
        {
            Destroyable destroyable = GetDestroyable(col, row);
            if (destroyable && 1 < destroyable.CurDurability)
            {
                int healthPower = power;

                if (destroyable.CurDurability <= power)
                {
                    healthPower = destroyable.CurDurability - 1;
                }

                if (0 < healthPower)
                {
                    destroyable.OnHit(healthPower, false);
                }
            }
        }

        public void ForceFailed()
        {
            SetState(STATE_FAILED);
        }

        /// <summary>
        /// Shows the helper only when both coordinates of the level's helper position are above
        /// -100 and it is not already showing. The helper is placed before the line reads its world
        /// position, and the line runs from the launcher's spawn point to it.
        /// </summary>
        public void ActivateHelper()
        {
            if (-100.0f < m_levelData.m_helperPosition.x && -100.0f < m_levelData.m_helperPosition.y &&
                !m_helperFx.gameObject.activeSelf)
            {
                m_helperFx.gameObject.SetActive(true);
                m_helperFx.transform.localPosition = m_levelData.m_helperPosition;
                m_helperLine.gameObject.SetActive(true);

                m_helperLine.useWorldSpace = true;
                m_helperLine.SetPosition(0, m_launcher.m_spawnTransform.position);
                m_helperLine.SetPosition(1, m_helperFx.transform.position);
            }
        }

        public void InactivateHelper()
        {
            if (m_helperFx.gameObject.activeSelf)
            {
                m_helperFx.gameObject.SetActive(false);
                m_helperLine.gameObject.SetActive(false);
            }
        }

        #endregion
        #region -- states --

        /// <summary>
        /// Same test as the first branch of CheckPlayResult, used after DestroyLastLine.
        /// </summary>
        private bool IsClear()
        {
            // clear forcely if disable scroll down
            return m_level.IsClear() || !EnableScroll;
        }

        /// <summary>
        /// Cleared board goes to success, an empty screen row 0 starts another turn, and anything
        /// left in row 0 fails the level.
        /// </summary>
        private void CheckPlayResult()
        {
            // clear forcely if disable scroll down
            if (m_level.IsClear() || !EnableScroll)
            {
                // remove every supporter - no need to make an effect
                CleanupAllSupporter();
                SetState(STATE_SUCCESS);
            }
            else if(IsEmptyRow(0))
            {
                SetState(STATE_START);
            }
            else
            {
                SetState(STATE_FAILED);
            }
        }

        /// <summary>
        /// Scrolls and builds a new top row only while the board is uncleared and scrolling is
        /// enabled, recoloring only when a row was built, then waits 0.75 s before announcing the
        /// end of the phase and checking the result.
        /// </summary>
        private IEnumerator PrepareNextWave()
        {
            if (!m_level.IsClear() && EnableScroll)
            {
                ScrollDown();
                if (BuildNewLine(0.5f))
                {
                    UpdateColorDefine();
                }

                yield return new WaitForSeconds(0.75f);
                EventMessenger.Broadcast(Message.EndPhase);
            }

            CheckPlayResult();
        }
        
        /// <summary>
        /// Collects the active destroyables first so the dictionary is not enumerated across the
        /// yields, then launches one bomb projectile at each, 0.02 s apart. A spawn that returns
        /// nothing skips its wait.
        /// </summary>
        private IEnumerator ImplBomb()
        {
            List<Destroyable> targetList = new List<Destroyable>();

            foreach (var kv in m_destroyableEntities)
            {
                var destroyable = kv.Value;
                if (destroyable && destroyable.IsActive)
                {
                    targetList.Add(destroyable);
                }
            }

            targetList.Shuffle();

            for (int i = 0; i < targetList.Count; ++i)
            {
                var destroyable = targetList[i];
                GameObject go = SpawnVfx(m_bombPrefab.gameObject);
                if (go)
                {
                    go.transform.position = destroyable.transform.position;

                    var projectile = go.GetComponent<Projectile>();
                    projectile.Activate(destroyable, destroyable.HitColor, 0.3f);

                    yield return new WaitForSeconds(0.02f);
                }
            }
            targetList.Clear();
        }
        
        public void Bomb()
        {
            StartCoroutine(ImplBomb());
        }

        /// <summary>
        /// Destroys a screen row: a raycast from 10 units left of column 4's slot runs rightward
        /// without limit on the destroyable layer and hits each destroyable found with -1 power.
        /// Supporters in that row are destroyed through the grid, and the row is then cleared in
        /// the level grid.
        /// </summary>
        private void DestroyLine(int row)
        {
            Vector3 p0 = m_cellLayer.TransformPoint(GetSlotPosition(4, row));

            Level.Row lastActiveRow = m_level.GetRow(m_level.m_scrollPos + row);
            SpawnVfx(4, row, m_destroyLineFxPrefab);
            
            RaycastHit2D[] raycastHit = Physics2D.RaycastAll(p0 - Vector3.right * 10.0f, Vector3.right, float.PositiveInfinity, 1 << SystemBehaviour<Configure>.Instance.m_destroyableLayer);
            for (int i = 0; i < raycastHit.Length; ++i)
            {
                Destroyable destroyable = raycastHit[i].collider.GetComponent<Destroyable>();
                if (null != destroyable)
                {
                    destroyable.OnHit(-1, true);
                }
            }

            for (int j = 0; j < LevelData.MAX_COLUMN; ++j)
            {
                if (null != lastActiveRow && lastActiveRow[j].m_entity && lastActiveRow[j].m_entity is Supporter)
                {
                    Supporter supporter = lastActiveRow[j].m_entity as Supporter;
                    supporter.OnDestroyed();
                }
            }

            m_level.Clear(m_level.m_scrollPos + row);

            CameraShake.Instance.ShakeCamera(0.20f, 0.015f);
        }

        /// <summary>
        /// Activates all entities, destroys screen rows 0, 1 and 2 with 0.15 s between them, then
        /// commits the destroys and checks the result; row 0 is now empty, so an uncleared board
        /// starts a new turn.
        /// </summary>
        private IEnumerator Remove3LineImpl()
        {
            Activate();

            for (int row = 0; row < 3; ++row)
            {
                DestroyLine(row);
                yield return new WaitForSeconds(0.15f);
            }

            SingletonBehaviour<UIManager>.Instance.ShowProgress(false, true);

            DestroyReservedEntities();
            CheckPlayResult();
        }

        public void AddTemporaryBall()
        {
            m_launcher.AddTemporaryBall(Configure.ADD_BALL_INCREASE, false);
        }

        /// <summary>
        /// Sets reset mode before asking the launcher to recover, so OnRecoveryCompleted enters the
        /// reset state.
        /// </summary>
        public void ResetPhase()
        {
            SingletonBehaviour<UIManager>.Instance.ShowProgress(true, true);
            m_isResetMode = true;
            m_launcher.Recovery(false);

            SpawnVfx(m_resetVisualFxPrefab);
        }

        public void Remove3Lines()
        {
            SetState(STATE_CONTINUE);
        }

        /// <summary>
        /// After destroying the row and committing the destroys, refills from above when the
        /// destroyed row was 9, the top visible row. The board moves to success only when clear;
        /// otherwise the current state is left unchanged.
        /// </summary>
        private IEnumerator DestroyLastLineImpl(int row)
        {
            DestroyLine(row);
            yield return new WaitForSeconds(0.50f);
            
            DestroyReservedEntities();
            if (row == 9)
            {
                ScrollDown();

                if (BuildNewLine(0.5f))
                {
                    UpdateColorDefine();
                }
            }

            if (IsClear())
            {
                // remove every supporter - no need to make an effect
                CleanupAllSupporter();
                SetState(STATE_SUCCESS);
            }
        }

        /// <summary>
        /// Converts the level's last row to a screen row and accepts only rows 1 to 9; row 0 or a
        /// row outside the window returns false without destroying anything.
        /// </summary>
        public bool DestroyLastLine()
        {
            int localRow = m_level.GetLastRowIndex() - m_level.m_scrollPos;
            if (0 >= localRow || 9 < localRow)
            {
                return false;
            }

            StartCoroutine(DestroyLastLineImpl(localRow));
            return true;
        }

        #endregion

        #region -- sfx --

        /// <summary>
        /// Each sound group is throttled by its own interval, measured against Time.time from its
        /// own last play time.
        /// </summary>
        [Header("Hit Sfx")]
        public float m_hitSfxVolume = 0.7f;
        public AudioClip[] m_hitSoundFx;
        public float m_hitSfxInterval = 0.015f;
        private float m_latestHitPlayTime;
        private int m_hitPlayIndex;

        [Header("Destroy Sfx")]
        public float m_destroySfxVolume = 0.7f;
        public AudioClip m_destroySoundFx;
        public float m_destroySfxInterval = 0.015f;
        private float m_latestDestroyPlayTime;

        [Header("Bounce Sfx")]
        public float m_bounceSfxVolume = 0.3f;
        public AudioClip m_bounceSoundFx;
        public float m_bounceSfxInterval = 0.015f;
        private float m_latestBouncePlayTime;

        [Header("Strike Sfx")]
        public float m_strikeSfxVolume = 0.7f;
        public AudioClip m_strikeSoundFx;
        public float m_strikeSfxInterval = 0.015f;
        private float m_latestStrikePlayTime;

        /// <summary>
        /// Plays a random hit clip at most once per m_hitSfxInterval seconds.
        /// </summary>
        public void PlayHitSfx()
        {
            if (m_hitSfxInterval <= Time.time - m_latestHitPlayTime)
            {
                m_hitPlayIndex = Random.Range(0, m_hitSoundFx.Length);
                SystemBehaviour<SoundManager>.Instance.PlayOneShot(m_hitSoundFx[m_hitPlayIndex], m_hitSfxVolume);
                m_hitPlayIndex = (m_hitPlayIndex + 1) % m_hitSoundFx.Length;

                m_latestHitPlayTime = Time.time;
            }
        }

        public void PlayDestroySfx()
        {
            if (m_destroySfxInterval <= Time.time - m_latestDestroyPlayTime)
            {
                SystemBehaviour<SoundManager>.Instance.PlayOneShot(m_destroySoundFx, m_destroySfxVolume);
                m_latestDestroyPlayTime = Time.time;
            }
        }

        public void PlayBounceSfx()
        {
            if (m_bounceSfxInterval <= Time.time - m_latestBouncePlayTime)
            {
                SystemBehaviour<SoundManager>.Instance.PlayOneShot(m_bounceSoundFx, m_bounceSfxVolume);
                m_latestBouncePlayTime = Time.time;
            }
        }

        public void PlayStrikerSfx()
        {
            if (m_strikeSfxInterval <= Time.time - m_latestStrikePlayTime)
            {
                SystemBehaviour<SoundManager>.Instance.PlayOneShot(m_strikeSoundFx, m_strikeSfxVolume);
                m_latestStrikePlayTime = Time.time;
            }
        }
        #endregion
        #region -- state machine --

        /// <summary>
        /// Update handlers take the elapsed time in the state; the wait state has no handlers and
        /// simply holds the board.
        /// </summary>
        private void RegisterStates()
        {
            this.AddState(STATE_PREPARE, null, OnEnterPrepare);
            this.AddState(STATE_READY, null, OnEnterReady, OnLeaveReady);
            this.AddState(STATE_START, OnUpdateStart, OnEnterStart);
            this.AddState(STATE_END, null, OnEnterEnd);
            this.AddState(STATE_RESET, OnUpdateReset, OnEnterReset);
            this.AddState(STATE_CONTINUE, null, OnEnterContinue);
            this.AddState(STATE_SUCCESS, OnUpdateSuccess, OnEnterSuccess);
            this.AddState(STATE_FAILED, OnUpdateFailed, OnEnterFailed);
            this.AddState(STATE_WAIT);
        }

        /// <summary>
        /// Forces a garbage collection, clears reset mode, puts the launcher in its prepare state,
        /// ends any speed-up, pushes the score display with no added points and hides the helper.
        /// </summary>
        private void OnEnterPrepare()
        {
            Log.Trace("GC - Collect");
            System.GC.Collect();

            m_isResetMode = false;

            m_launcher.SetState(STATE_PREPARE);

            if (IsActivatedSpeedUp)
            {
                OnInactivateSpeedUp();
            }

            if (null != OnUpdateScoreCallback)
            {
                OnUpdateScoreCallback(Score, 0, ComboCount);
            }

            InactivateHelper();
        }

        private void OnEnterReady()
        {
        }

        private void OnLeaveReady()
        {
        }

        /// <summary>
        /// Adds any extra balls owed to the launcher, announces the new phase and puts the launcher
        /// on standby.
        /// </summary>
        private void OnEnterStart()
        {
            IsPlaying = true;

            m_launcher.ApplyAdditionalBall();

            m_isResetMode = false;
            EventMessenger.Broadcast(Message.StartPhase);

            m_launcher.SetState("standby");
        }

        private bool OnUpdateStart(double elapsedTime)
        {
            return true;
        }

        /// <summary>
        /// Pays the turn's money, snapshots the score for a later reset, ends the combo and
        /// speed-up, drops finished supporters and commits destroys before the next wave is
        /// prepared.
        /// </summary>
        private void OnEnterEnd()
        {
            if (0 < m_addedMoney)
            {
                PlayerManager.AddGamePoint(m_addedMoney);
                m_addedMoney = 0;
            }

            m_storedScore = Score;
            ComboCount = 0;

            CleanupPhase();
            CleanupInvalidSupporters();
            DestroyReservedEntities();

            StartCoroutine(PrepareNextWave());
        }

        /// <summary>
        /// Undoes the turn's score and money; the destroyed entities are revived half a second
        /// later in OnUpdateReset.
        /// </summary>
        private void OnEnterReset()
        {
            CleanupPhase();

            m_addedMoney = 0;

            Score = m_storedScore;
            ComboCount = 0;

            EventMessenger.Broadcast(Message.EndPhase);
        }

        private bool OnUpdateReset(double elapsedTime)
        {
            // After half a second the state moves to start before the entities are revived and the
            // launcher is put back, so start's phase broadcast comes before the revival.
            if (0.5 < elapsedTime)
            {
                SetState(STATE_START);
                RevivalReservedEntities();
                m_launcher.RestorePosition();

                if (null != OnUpdateScoreCallback)
                {
                    OnUpdateScoreCallback(Score, 0, ComboCount);
                }

                SingletonBehaviour<UIManager>.Instance.ShowProgress(false, true);
            }
            return true;
        }

        private void OnEnterContinue()
        {
            SingletonBehaviour<UIManager>.Instance.ShowProgress(true, true);
            StartCoroutine(Remove3LineImpl());
        }

        private void OnEnterSuccess()
        {
            Inactivate();
        }

        /// <summary>
        /// Waits a quarter second after entering success before announcing it and parking in the
        /// wait state.
        /// </summary>
        private bool OnUpdateSuccess(double elapsedTime)
        {
            if (0.25f < elapsedTime)
            {
                EventMessenger.Broadcast(Message.ResultSuccess);
                SetState(STATE_WAIT);
            }
            return true;
        }

        /// <summary>
        /// Unlike success, failure is announced on entry, and the board then moves to the wait
        /// state after 0.1 s.
        /// </summary>
        private void OnEnterFailed()
        {
            Inactivate();

            EventMessenger.Broadcast(Message.ResultFailed);
        }

        private bool OnUpdateFailed(double elapsedTime)
        {
            if (0.10f < elapsedTime)
            {
                SetState(STATE_WAIT);
            }
            return true;
        }
        #endregion
    }
}
