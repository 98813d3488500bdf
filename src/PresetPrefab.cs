/*
 * A Unity component for editing a preset grid, stored as a list of rows, each an InnerArray of
 * cell codes. Lazy getters rebuild any grid or row smaller than 4 as empty cells. The add and
 * remove methods change all rows together so their lengths stay equal, and the remove methods
 * never go below 4. Body hands Preset the grid transposed to [x, y] order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo {
    public class PresetPrefab : MonoBehaviour {
        /// <summary>
        /// The lazy getters replace anything smaller than this, and the remove methods stop at it.
        /// </summary>
        private const int MinSize = 4;

        [SerializeField][HideInInspector] private List<InnerArray> _array;
        [SerializeField] public ExplorableType Type = ExplorableType.Room;
        [SerializeField] public bool IsRotatable = true;
        [SerializeField] public bool IsReversable = true;
        [SerializeField] public int Value = 1;
        [SerializeField] public float Weight = 1f;

        private List<InnerArray> Array {
            get {
                // Missing data, or fewer than four rows, is discarded and replaced by a fresh 4×4
                // empty grid.
                if (_array == null || _array.Count < MinSize)
                    InitArray();
                return _array;
            }
        }

        public int Width {
            // The first row's length stands for every row, which holds because columns are only
            // ever added or removed across all rows at once.
            get { return Array[0].Size; }
        }

        public int Height {
            get { return Array.Count; }
        }

        public void InitArray() {
            _array = new List<InnerArray>();
            for (var i = 0; i < MinSize; i++) {
                _array.Add(new InnerArray(MinSize));
            }
        }

        /// <summary>
        /// Storage is row-major, [y][x], while Body returns [x, y]; row 2, column 5 becomes body[5,
        /// 2]. Reading Width first ensures _array is initialised before it is indexed directly.
        /// </summary>
        public int[,] Body
        {
            get
            {
                var width = Width;
                var height = Height;
                var body = new int[width, height];
                for (var i = 0; i < height; i++)
                {
                    for (var j = 0; j < width; j++)
                    {
                        body[j, i] = _array[i][j];
                    }
                }

                return body;
            }
        }

        /// <summary>
        /// Indexes as x = column, y = row, through the lazily initialised Array.
        /// </summary>
        public int this[int x, int y]
        {
            get { return Array[y][x]; }
            set { Array[y][x] = value; }
        }

        public void AddRowTop() {
            // The new row copies the first row's width and is filled with EmptyCell; existing rows
            // shift down by one.
            _array.Insert(0, new InnerArray(_array[0].Size));
        }

        public void AddRowBot()
        {
            _array.Add(new InnerArray(_array[0].Size));
        }

        public void AddColumnLeft()
        {
            // Inserts one empty cell at the front of every row, so every existing x index grows by
            // one.
            foreach (var row in _array)
            {
                row.AppendLeft(1);
            }
        }

        public void AddColumnRight()
        {
            foreach (var row in Array)
            {
                row.AppendRight(1);
            }
        }

        public void RemoveRowBot()
        {
            // The guard keeps at least four rows; asking for fewer does nothing.
            if (Height <= MinSize)
            {
                return;
            }

            Array.RemoveAt(Array.Count - 1);
        }

        public void RemoveRowTop()
        {
            if (Height <= MinSize)
            {
                return;
            }

            Array.RemoveAt(0);
        }

        public void RemoveColumnLeft()
        {
            if (Width <= MinSize)
            {
                return;
            }
            foreach (var row in Array)
            {
                row.RemoveLeft();
            }
        }

        public void RemoveColumnRight()
        {
            if (Width <= MinSize)
            {
                return;
            }
            foreach (var row in Array)
            {
                row.RemoveRight();
            }
        }

        /// <summary>
        /// В ячейке (x, y) установить следующее значение из списка:
        /// -3 - -2 - -1 - 0 - 1 - -3 - -2 ...
        /// </summary>
        public void Switch(int x, int y)
        {
            var value = this[x, y];
            switch (value)
            {
                case Preset.Filler://ничего не выбрано
                case Preset.JointHoriz://горизонт. сочленение
                case Preset.JointVert://вертикал. сочленение
                case Preset.EmptyCell://пустая клетка
                    // The four codes are consecutive integers, -3 to 0, so incrementing steps to
                    // the next one; 0 therefore becomes 1.
                    value++;
                    break;
                default:
                    // Any value outside -3 to 0, such as 1 or a larger code, wraps back to Filler.
                    value = Preset.Filler;
                    break;
            }
            this[x, y] = value;
        }

        /// <summary>
        /// Each row is wrapped in a serializable class so Unity can store the grid, because its
        /// serializer does not store nested lists directly.
        /// </summary>
        [System.Serializable]
        private class InnerArray
        {
            public List<int> _body;

            public InnerArray(int size)
            {
                _body = new List<int>(size);
                // A new row holds size empty cells.
                _body.AddRange(Enumerable.Repeat(Preset.EmptyCell, size));
            }
            
            private List<int> Body
            {
                get
                {
                    // A row that is missing, or shorter than four cells, is replaced with four
                    // empty cells, and its old contents are lost.
                    if (_body == null || _body.Count < MinSize)
                    {
                        _body = new List<int>(MinSize - 1);
                        _body.AddRange(Enumerable.Repeat(Preset.EmptyCell, MinSize));
                    }
                    return _body;
                }
            }

            public int this[int i]
            {
                get { return Body[i]; }
                set { Body[i] = value; }
            }

            public int Size
            {
                get { return Body.Count; }
            }

            public void AppendLeft(int count)
            {
                // Inserts count empty cells at the start of the row.
                Body.InsertRange(0, Enumerable.Repeat(Preset.EmptyCell, count));
            }

            public void AppendRight(int count)
            {
                Body.AddRange(Enumerable.Repeat(Preset.EmptyCell, count));
            }

            public void RemoveLeft()
            {
                // Drops the first cell, shifting the rest left by one.
                Body.RemoveAt(0);
            }

            public void RemoveRight()
            {
                Body.RemoveAt(_body.Count - 1);
            }
        }
    }
}
