/*
 * Holds the runtime grid of a brick level as rows of slots copied from LevelData. Each slot keeps
 * a cell type, a durability, a parameter string and the entity spawned for it. Rows are indexed
 * upward from 0, m_scrollPos marks the first row still considered, and the clear checks scan from
 * there to the top. The whole object can be saved as JSON in PlayerPrefs and loaded back, without
 * the spawned entities. A static table maps cell ids to Cell prefabs loaded from Resources.
 */
using System.Collections.Generic;
using UnityEngine;
using DORRATO;
using BBreaker;
using BBreaker.Math;
using System;

namespace NorlaZa.AlviRix.PBrick
{
    [Serializable]
    public class Level
    {
        public const string FILE_NAME = "stored_level";

        /// <summary>
        /// Filled by Initialize, which must run before GetCellPrefab can find anything.
        /// </summary>
        public static Dictionary<int, Cell> s_cellDict = new Dictionary<int, Cell>();

        [Serializable]
        public class Slot
        {
            public int m_cell;
            public int m_durability;
            public string m_param;
            /// <summary>
            /// Excluded from JSON, so a loaded level has every entity null until they are set
            /// again.
            /// </summary>
            [System.NonSerialized]
            public Entity m_entity;

            public Slot(LevelData.Slot reference)
            {
                // Non-positive types become 0, which the clear checks treat as an empty slot.
                m_cell = 0 < reference.m_type ? reference.m_type : 0;
                m_durability = reference.m_durability;
                m_entity = null;
                m_param = reference.m_param;
            }
        }

        [Serializable]
        public class Row
        {
            /// <summary>
            /// Replaced in the constructor by an array sized to the source row; the MAX_COLUMN size
            /// only applies to a Row created by deserialization.
            /// </summary>
            public Slot[] m_columns = new Slot[LevelData.MAX_COLUMN];

            public Row(LevelData.Row reference)
            {
                m_columns = new Slot[reference.m_slots.Length];
                for (int i = 0; i < m_columns.Length; i++)
                {
                    m_columns[i] = new Slot(reference[i]);
                }
            }

            public Slot this[int key]
            {
                get { return m_columns[key]; }
            }

            public void Destroy()
            {
                for (int i = 0; i < m_columns.Length; i++)
                {
                    // Only references are dropped; the entities themselves are not destroyed here.
                    m_columns[i].m_entity = null;
                    m_columns[i] = null;
                }
                m_columns = null;
            }

            public void SetEntity(int column, Entity entity)
            {
                m_columns[column].m_entity = entity;
            }

            public bool IsClear()
            {
                for (int i = 0; i < m_columns.Length; i++)
                {
                    if (null == m_columns[i]) { continue; }
                    // A slot blocks clearing when it has a cell and durability left and either has
                    // no entity yet or has a Destroyable one. A slot holding any other kind of
                    // entity never blocks.
                    if (0 < m_columns[i].m_cell && 0 < m_columns[i].m_durability)
                    {
                        var slot = m_columns[i];
                        if (null != slot.m_entity)
                        {
                            if (slot.m_entity is Destroyable && 0 < m_columns[i].m_durability)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                return true;
            }

            public void Clear(int column)
            {
                // Zeroing the type and durability makes the slot stop blocking the clear checks.
                m_columns[column].m_cell = 0;
                m_columns[column].m_durability = 0;
                m_columns[column].m_entity = null;
            }

            public void Clear()
            {
                for (int i = 0; i < m_columns.Length; i++)
                {
                    m_columns[i].m_cell = 0;
                    m_columns[i].m_durability = 0;
                    m_columns[i].m_entity = null;
                }
            }
        }

        public int m_phase = 1;
        public List<Row> m_rows = new List<Row>();
        /// <summary>
        /// The count of scrolled row.
        /// </summary>
        public int m_scrollPos;
        /// <summary>
        /// the count of additional ball.
        /// </summary>
        public int m_additionalBalls;

        public int m_score;
        
        public Level(LevelData levelData)
        {
            m_rows.Clear();
            // Copies rows 0 through the top row inclusive, so a top row of 9 gives ten rows.
            for(int i = 0, top = levelData.GetTopRow(); i <= top; i++)
            {
                m_rows.Add(new Row(levelData[i]));
            }

            m_scrollPos = 0;
        }

        public static void Initialize()
        {
            s_cellDict.Clear();
            var list = Resources.LoadAll<Cell>("Cell");
            foreach (var cell in list)
            {
                // With duplicate ids, the first prefab loaded is kept and the later one is only
                // logged.
                if (s_cellDict.ContainsKey(cell.m_id))
                {
                    Log.Error("Already registered cell - id: " + cell.m_id);
                    continue;
                }
                s_cellDict.Add(cell.m_id, cell);
            }
        }

        public static Cell GetCellPrefab(int cellId)
        {
            if (!s_cellDict.ContainsKey(cellId))
            {
                Log.Error("Could not find cell - id: " + cellId);
                return null;
            }
            return s_cellDict[cellId];
        }

        public static void Save(Level level)
        {
            // JsonUtility writes only public and serializable fields, so the static table,
            // IsStored and the slot entities are not saved.
            string fileData = JsonUtility.ToJson(level);
            PlayerPrefs.SetString(FILE_NAME, fileData);
        }

        public static Level Load()
        {
            Level level = null;
            // Returns null when nothing is stored, when the stored string is empty or when parsing
            // throws ArgumentException. HasSavedLevel checks only the key, so it can be true while
            // this returns null.
            if (PlayerPrefs.HasKey(FILE_NAME))
            {
                var fileData = PlayerPrefs.GetString(FILE_NAME);
                if (!string.IsNullOrEmpty(fileData))
                {
                    try
                    {
                        level = JsonUtility.FromJson<Level>(fileData);
                    }
                    catch (ArgumentException e)
                    {
                        Log.Error(e.Message);
                        level = null;
                    }
                }
            }

            return level;
        }

        public static bool HasSavedLevel()
        {
            return PlayerPrefs.HasKey(FILE_NAME);
        }

        public static void ClearSavedLevel()
        {
            PlayerPrefs.DeleteKey(FILE_NAME);
        }

        public int MaxRow
        {
            get { return m_rows.Count; }
        }

        public Row this[int key]
        {
            get { return m_rows[key]; }
        }

        public bool IsStored
        {
            get;
            set;
        }

        public void Destroy()
        {
            for(int i = 0; i < m_rows.Count; i++)
            {
                m_rows[i].Destroy();
                m_rows[i] = null;
            }
            m_rows.Clear();
            m_rows = null;
        }

        public Row GetRow(int row)
        {
            if(row < 0 || row >= m_rows.Count)
            {
                return null;
            }
            return m_rows[row];
        }

        public int GetLastRowIndex()
        {
            // Returns the lowest row index from m_scrollPos upward that still has a blocking slot,
            // or -1 when every remaining row is clear. A negative scroll position skips the
            // indexes below 0.
            for (int r = m_scrollPos; r < m_rows.Count; r++)
            {
                if (0 > r)
                {
                    continue;
                }
                var row = m_rows[r];
                if (!row.IsClear())
                {
                    return r;
                }
            }
            return -1;
        }

        public void SetEntity(int row, int column, Entity entity)
        {
            Row r = m_rows[row];
            r.SetEntity(column, entity);
        }

        public bool IsClear()
        {
            // Same scan as GetLastRowIndex; returns true only if no row from m_scrollPos up
            // blocks.
            for (int r = m_scrollPos; r < m_rows.Count; r++)
            {
                if (0 > r)
                {
                    continue;
                }
                var row = m_rows[r];
                if (!row.IsClear())
                {
                    return false;
                }
            }

            return true;
        }
        
        public bool IsClear(int row)
        {
            // Rows outside the grid count as clear, so callers can probe below or above it.
            if (0 > row)
            {
                return true;
            }

            if (row >= m_rows.Count)
            {
                return true;
            }

            var r = m_rows[row];

            return r.IsClear();
        }

        public void Clear(int col, int row)
        {
            Row r = m_rows[row];
            r.Clear(col);
        }

        public void Clear(Point point)
        {
            // Point fields are passed column first to match Clear(int col, int row).
            Clear(point.column, point.row);
        }

        public void Clear(int row)
        {
            // An index at or past the end is ignored.
            if(row < m_rows.Count)
            {
                Row r = m_rows[row];
                r.Clear();
            }
            
        }

        public Slot GetSlot(int row, int column)
        {
            // Out-of-range rows give null, but the column is not checked and must lie within the
            // row.
            if(0 > row || m_rows.Count <= row)
            {
                return null;
            }
            var r = m_rows[row];
            return r[column];
        }

        public Slot GetSlot(Point point)
        {
            return GetSlot(point.row, point.column);
        }

        public void Append(LevelData levelData)
        {
            // Adds the data's rows from bottom to top after the existing ones, so the grid grows
            // upward while existing row indexes and m_scrollPos stay the same.
            for (int i = levelData.GetBottomRow(); i <= levelData.GetTopRow(); i++)
            {
                Row row = new Row(levelData[i]);
                m_rows.Add(row);
            }
        }

        public void AddBall(int balls)
        {
            m_additionalBalls += balls;
        }
    }
}
