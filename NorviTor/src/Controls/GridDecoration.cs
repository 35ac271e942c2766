using System;
using System.Drawing;
using System.Collections.Generic;
using Common.Classes;
using System.Linq;
using System.Windows.Forms;
using Common.DB;
using Common.Interfaces;

namespace NorviTor.Controls
{
    /// <summary>
    /// Colours the cells of a grid whose rows are T. Member decorations for a column take
    /// precedence over the active-row colour and striping.
    /// </summary>
    public class GridDecoration<T> : IGridDecoration where T : class
    {
        private Brush _activeRow;
        private Brush _evenRow;
        private Brush _oddRow;
        private Brush _foreBrush;

        private bool _initialized = false;

        public GridDecoration()
        {
            Decorations = new List<GridMemberDecoration<T>>();
        }

        public Color? ActiveRowColor { get; set; }
        public Color? EvenRowColor { get; set; }
        public Color? OddRowColor { get; set; }
        public List<GridMemberDecoration<T>> Decorations { get; set; }
        public Func<T, bool> ForeColorPredicate { get; set; }
        public Color? PredicateForeColor { get; set; }


        public void Draw(DataGridColorEventArgs e)
        {
            // Brushes are built on the first Draw, so colour properties changed after that are
            // ignored.
            if (!_initialized)
                Init();
            
            if (e.Source != null)
            {
                // Records whether any member decoration targets this column.
                bool columnDecorated = false;
                List<string> appliedMembers = new List<string>();
                // Entries are checked in list order. Once one entry's predicate is true for a
                // mapping name, later entries with that name are skipped, so the first true one
                // wins. If none is true, the last matching entry's false brush stays.
                foreach (var decor in Decorations)
                {
                    if (appliedMembers.Contains(decor.MappingName))
                    {
                        continue;
                    }
                    if (e.MappingName == decor.MappingName)
                    {
                        columnDecorated = true;
                        // This is a direct cast, so a row item that is not a T throws here.
                        T obj = (T)e.Source.List[e.RowNum];
                        if (decor.Predicate(obj))
                        {
                            e.BackBrush = decor.PredicateTrueBrush;
                            appliedMembers.Add(decor.MappingName);
                        }
                        else
                        {
                            e.BackBrush = decor.PredicateFalseBrush;
                        }
                        if (decor.ForeBrush != null)
                        {
                            e.ForeBrush = decor.ForeBrush;
                        }
                        else
                        {
                            e.ForeBrush = e.BackBrush;
                        }
                    }
                }
                appliedMembers.Clear();

                if (!columnDecorated)
                {
                    // The active row takes priority over the even and odd stripes.
                    if (e.RowNum == e.Source.Position)
                    {
                        e.BackBrush = _activeRow;
                    }
                    else if (e.RowNum % 2 == 0 && _evenRow != null)
                    {
                        e.BackBrush = _evenRow;
                    }
                    else if (e.RowNum % 2 == 1 && _oddRow != null)
                    {
                        e.BackBrush = _oddRow;
                    }
                    else
                    {
                        // ForeColorPredicate is consulted only when no stripe brush applies, for
                        // example an even row when only OddRowColor is set. It must be set
                        // whenever PredicateForeColor is.
                        T obj = e.Source.List[e.RowNum] as T;
                        if (obj != null && _foreBrush != null && ForeColorPredicate(obj))
                        {
                            e.ForeBrush = _foreBrush;
                        }
                    }
                }
            }
        }

        private void Init()
        {
            _initialized = true;
            // The active-row brush always exists and falls back to
            // Constants.DefaultActiveRowColor. The other brushes stay null when their colour is
            // unset.
            _activeRow = new SolidBrush(ActiveRowColor.HasValue ? ActiveRowColor.Value : Constants.DefaultActiveRowColor);
            if (EvenRowColor.HasValue)
            {
                _evenRow = new SolidBrush(EvenRowColor.Value);
            }
            if (OddRowColor.HasValue)
            {
                _oddRow = new SolidBrush(OddRowColor.Value);
            }
            if (PredicateForeColor.HasValue)
            {
                _foreBrush = new SolidBrush(PredicateForeColor.Value);
            }
        }
    }

    /// <summary>
    /// One column's conditional colouring. Each brush is created on first read and then cached, so
    /// later colour changes do not affect it.
    /// </summary>
    public class GridMemberDecoration<T>
    {
        private Brush _predicateTrueBrush;
        private Brush _predicateFalseBrush;
        private Brush _foreBrush;
        private Brush _predicateForeBrush;
        public string MappingName { get; set; }
        public Func<T, bool> Predicate { get; set; }
        public Color PredicateTrueColor { get; set; }
        public Color PredicateFalseColor { get; set; }

        public Color? ForeColor { get; set; }

        public Brush PredicateTrueBrush {
            get
            {
                if (_predicateTrueBrush == null)
                {
                    _predicateTrueBrush = new SolidBrush(PredicateTrueColor);
                }
                return _predicateTrueBrush;
            }
        }
        public Brush PredicateFalseBrush
        {
            get
            {
                if (_predicateFalseBrush == null)
                {
                    _predicateFalseBrush = new SolidBrush(PredicateFalseColor);
                }
                return _predicateFalseBrush;
            }
        }
        public Brush ForeBrush
        {
            get
            {
                // Without a ForeColor this returns null and tries again on every read.
                if (_foreBrush == null)
                {
                    if (ForeColor.HasValue)
                    {
                        _foreBrush = new SolidBrush(ForeColor.Value);
                    }
                }
                return _foreBrush;
            }
        }
    }
}
