/*
 * Holds a brick layout as an array of rows of slots, stored as a Unity asset and loaded by level
 * number. A brick larger than one cell writes its positive id in its anchor slot and the negated
 * id, with the anchor's point, in every other slot it covers; Clear and FindSlot follow that link
 * back to the anchor. Rows are created on demand through GetValidRow, which grows the array, and
 * ClearEmptyRows trims it back to the top occupied row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorlaZa.AlviRix.PBrick
{
    public class LevelData : ScriptableObject
    {
        public const int FIELD_ROW = 11;
        public const int MIN_DEPLOYABLE_ROW = 4;
        public const int MAX_COLUMN = 9;
        public const int MAX_COLOR_TYPE = 6;

        public static string MakeFileName(int level)
        {
            // Seven-digit zero padding: level 12 gives "level_0000012".
            return string.Format("level_{0:0000000}", level);
        }

        public enum Mode
        {
            Stage = 0,
            Classic = 1,
            Ball100 = 2,
            Multi = 3,
            _Max = 4,
        }

        public static float[] ColorDivideRates = { 0.1f, 0.25f, 0.45f, 0.6f, 0.7f, 0.83f, 0.91f, 0.95f, 0.975f };

        [System.Serializable]
        public class Slot
        {
            public int m_type;
            public int m_durability;
            public string m_param;
            /// <summary>
            /// Point is a struct held in a field, so writing m_point.row or m_point.column changes
            /// this slot's own value directly.
            /// </summary>
            public BBreaker.Math.Point m_point;

            private Slot()
            {
            }

            public Slot(int row, int column)
            {
                m_point.row = row;
                m_point.column = column;
            }

            /// <summary>
            /// Copies contents only; the slot's own point keeps its value.
            /// </summary>
            public void CopyFrom(LevelData.Slot slot)
            {
                m_type = slot.m_type;
                m_durability = slot.m_durability;
                m_param = slot.m_param;
            }
        }

        [System.Serializable]
        public class Row
        {
            public int m_row;
            /// <summary>
            /// Starts as MAX_COLUMN nulls; the public constructors fill every entry, the private
            /// one leaves them null.
            /// </summary>
            public LevelData.Slot[] m_slots = new LevelData.Slot[MAX_COLUMN];

            private Row()
            {
            }

            public Row(int row)
            {
                m_row = row;
                for (int i = 0; i < MAX_COLUMN; ++i) {
                    m_slots[i] = new LevelData.Slot(m_row, i);
                }
            }

            /// <summary>
            /// Builds a row of columnCount slots instead of MAX_COLUMN.
            /// </summary>
            public Row(int row, int columnCount)
            {
                m_row = row;
                m_slots = new LevelData.Slot[columnCount];
                for (int i = 0; i < columnCount; ++i) {
                    m_slots[i] = new LevelData.Slot(m_row, i);
                }
            }

            public LevelData.Slot this[int key] {
                get {
                    return m_slots[key];
                }
            }

            private LevelData.Slot GetSafeColumn(int column)
            {
                return m_slots[column];
            }

            public void Set(int column, int cellId, int durability)
            {
                LevelData.Slot slot = m_slots[column];

                slot.m_type = cellId;
                slot.m_durability = durability;
                // Set also resets the point to this slot's own position, so the slot links to
                // itself as an anchor rather than to another cell.
                slot.m_point.row = m_row;
                slot.m_point.column = column;
            }

            public void Reserve(int column, int cellId, BBreaker.Math.Point point)
            {
                LevelData.Slot slot = m_slots[column];

                // A negative type marks a covered cell: id 7 is stored as -7, and the point names
                // the anchor cell.
                slot.m_type = cellId * -1;
                slot.m_point = point;
            }

            public bool IsEmpty(int column)
            {
                LevelData.Slot slot = m_slots[column];
                return 0 == slot.m_type;
            }

            public bool IsEmpty()
            {
                for (int i = 0; i < m_slots.Length; ++i) {
                    LevelData.Slot slot = m_slots[i];
                    if (slot.m_type != 0) {
                        return false;
                    }
                }

                return true;
            }

            public void Clear(int column)
            {
                LevelData.Slot slot = m_slots[column];
                // Point (-1, -1) marks the slot as linked to no anchor.
                slot.m_point.Set(-1, -1);
                slot.m_type = 0;
                slot.m_durability = 0;
            }

            public void Clear(BBreaker.Math.Point point)
            {
                for (int i = 0; i < m_slots.Length; ++i) {
                    LevelData.Slot slot = m_slots[i];
                    // Only reserved slots linked to this anchor are cleared; anchors and cells of
                    // other bricks stay.
                    if (0 > slot.m_type && slot.m_point == point) {
                        slot.m_point.Set(-1, -1);
                        slot.m_type = 0;
                        slot.m_durability = 0;
                    }
                }
            }
        }

        public Mode m_mode;
        public int m_levelIndex;
        public int m_totalCellCount;
        public int m_waves;
        public int m_baseCellCount;
        public int m_totalScore;
        public int m_baseScore;
        public int m_initialBallCount = 10;
        public Vector2 m_helperPosition = new Vector2(-100f, -100f);
        public LevelData.Row[] m_rows = new LevelData.Row[FIELD_ROW];

        public LevelData.Row this[int key] {
            get {
                return m_rows[key];
            }
        }

        public int MaxRow {
            get {
                return m_rows.Length;
            }
        }

        private void ResizeRows(int resizeRow)
        {
            // The new length is resizeRow + 1 and at least FIELD_ROW + 1: from 11 rows,
            // GetValidRow(11) passes 12 and ends with 13 rows.
            if (resizeRow < FIELD_ROW) {
                resizeRow = FIELD_ROW;
            }

            LevelData.Row[] rows = m_rows;
            m_rows = new LevelData.Row[resizeRow + 1];

            int i = 0;
            // Existing rows are kept as the same objects and only the new indices get fresh rows.
            for (i = 0; i < m_rows.Length && i < rows.Length; ++i) {
                m_rows[i] = rows[i];
            }

            for (; i < m_rows.Length; ++i) {
                m_rows[i] = new LevelData.Row(i);
            }
        }

        public LevelData.Row GetValidRow(int row)
        {
            if (row >= m_rows.Length) {
                ResizeRows(row + 1);
            }

            return m_rows[row];
        }

        public void Clear(BBreaker.Math.Point point)
        {
            LevelData.Row row = GetValidRow(point.row);
            // Clearing an empty cell does nothing.
            if (null == row.m_slots[point.column] || row.m_slots[point.column].m_type == 0) {
                return;
            }

            int cellId = row.m_slots[point.column].m_type;
            if (0 > cellId) {
                // 사이즈가 큰 경우.
                if (0 <= row.m_slots[point.column].m_point.x && 0 <= row.m_slots[point.column].m_point.y) {
                    BBreaker.Math.Point pos = point;
                    point = row.m_slots[point.column].m_point;
                        
                    row.Clear(pos.column);
                    row = GetValidRow(point.row);
                }
            }
            else {
                cellId = cellId * -1;
            }

            row.Clear(point.column);

            // After the anchor is cleared, every row drops the reservations linked to it, since a
            // brick can span several rows.
            for (int i = 0; i < m_rows.Length; ++i) {
                m_rows[i].Clear(point);
            }
        }

        /// <summary>
        /// 맵에 배치된 블록이 확장형이 아닌 경우 Id를 양수로 표시.
        /// 확장형인 경우 배치 위치의 셀에는 Id(양수)를 기록하고 나머지 확장된 부분은 음수로 Id를 기록.
        /// 지정한 위치에 브릭 타입을 배치하고 레벨 데이터를 업데이트 합니다.
        /// </summary>
        /// <param name="point">배치 위치 셀 행렬 좌표</param>
        /// <param name="cell">배치할 브릭 타입</param>
        public void SetBrick(BBreaker.Math.Point point, BBreaker.Cell cell)
        {
            // A brick crossing the right edge is not placed: column 7 with width 3 gives 10, above
            // MAX_COLUMN 9, so the call returns with nothing changed.
            if (point.column + cell.m_width > LevelData.MAX_COLUMN) {
                return;
            }

            // Any occupied cell in the footprint is cleared first, which removes the whole
            // overlapping brick and not only the overlapped cell.
            for (int h = 0; h < cell.m_height; ++h) {
                for (int w = 0; w < cell.m_width; ++w) {
                    LevelData.Row row_h = GetValidRow(point.row + h);
                    if (row_h.IsEmpty(point.column + w) == false) {
                        this.Clear(new BBreaker.Math.Point(point.column + w, point.row + h));
                    }
                }
            }

            if (point.row >= MaxRow) {
                ResizeRows(point.row + cell.m_height);
            }

            LevelData.Row row = this[point.row];
            // Destroyable bricks start with durability 5, all others with 1.
            row.Set(point.x, cell.m_id, cell is BBreaker.Destroyable ? 5 : 1);

            // Every cell except the anchor is reserved with the negated id and the anchor point,
            // growing the rows as the brick reaches higher row indices.
            for (int h = 0; h < cell.m_height; ++h) {
                for (int w = 0; w < cell.m_width; ++w) {
                    if (w == 0 && h == 0) {
                        continue;
                    }

                    row = GetValidRow(point.y + h);
                    row.Reserve(point.x + w, cell.m_id, point);
                }
            }
        }

        public void Clear()
        {
            // Resets to FIELD_ROW empty rows, dropping any grown or trimmed size.
            m_rows = new LevelData.Row[FIELD_ROW];
            for (int i = 0; i < FIELD_ROW; ++i) {
                m_rows[i] = new LevelData.Row(i);
            }
        }

        public LevelData.Slot FindSlot(BBreaker.Math.Point point)
        {
            if (point.row >= MaxRow) {
                return null;
            }

            LevelData.Row row = this[point.row];
            LevelData.Slot slot = row[point.column];

            if (null != slot && slot.m_type != 0) {
                // A positive type is the anchor itself; a negative one is followed through its
                // stored point to the anchor slot.
                if (0 < slot.m_type) {
                    return slot;
                }

                row = this[slot.m_point.row];
                slot = row[slot.m_point.column];
                return slot;
            }

            return null;
        }

        public Level Instantiate()
        {
            return new Level(this);
        }

        /// <summary>
        /// 레벨 데이터에서 지정된 블록의 리스트를 반환합니다.
        /// </summary>
        /// <param name="type">브릭 종류 아이디</param>
        /// <returns>행렬 셀 위치 리스트 반환</returns>
        public List<LevelData.Slot> GetSlotListWithType(int type)
        {
            // Matches the raw type, so a negative id finds the covered cells of multi-cell bricks
            // rather than their anchors.
            List<LevelData.Slot> list = new List<LevelData.Slot>();

            for (int row = 0; row < this.MaxRow; ++row) {
                LevelData.Row rowData = this[row];
                for (int col = 0; col < MAX_COLUMN; ++col) {
                    LevelData.Slot slot = rowData[col];
                     if (null != slot && type == slot.m_type) {
                        list.Add(slot);
                    }
                }
            }

            return list;
        }

        public int GetTopRow()
        {
            // Scans down from the highest index; if every row is empty it returns MaxRow - 1.
            for (int row = this.MaxRow - 1; row >= 0; --row) {
                LevelData.Row rowData = this[row];
                if (false == rowData.IsEmpty()) {
                    return row;
                }
            }

            return this.MaxRow - 1;
        }

        public int GetBottomRow()
        {
            // Returns 0 both when row 0 is occupied and when every row is empty.
            for (int row = 0; row < this.MaxRow; ++row) {
                LevelData.Row rowData = this[row];
                if (false == rowData.IsEmpty()) {
                    return row;
                }
            }

            return 0;
        }

        public void ClearEmptyRows()
        {
            // Rows above the top occupied row are dropped; a fully empty level keeps all its rows
            // because GetTopRow then returns MaxRow - 1.
            int topRow = this.GetTopRow();

            LevelData.Row[] rows = m_rows;
            m_rows = new LevelData.Row[topRow + 1];
            for (int i = 0; i < m_rows.Length && i < rows.Length; ++i) {
                m_rows[i] = rows[i];
            }
        }
    }
}
