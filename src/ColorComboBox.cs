/*
 * Shows a drop-down list of colours, drawn by the control itself, for picking either a text colour
 * or a background colour. Each instance clones one of two static palettes into m_colorsArray.
 * Index 0 is the default entry and the last index is an editable custom slot. Items holds the same
 * Color values, but drawing and SelectedColor read m_colorsArray by index, so every change to the
 * array rebuilds Items to keep both the same length and order. The custom slot is filled either by
 * the SelectedColor setter or by a colour dialog once Initialized is true. AddIndeterminateColor
 * adds an extra first entry that stands for several differing values.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace TextAnalysisTool.NET
{
    [DesignerCategoryAttribute("")] 
    public sealed class ColorComboBox : ComboBox
    {
        /// <summary>
        /// One brush is reused by OnDrawItem for both fills and text; its Color is reassigned at
        /// each step of a draw instead of creating a brush per row.
        /// </summary>
        private readonly SolidBrush m_brush;
        /// <summary>
        /// Foreground palette of 35 entries, with the default at 0 and the custom slot at 34;
        /// instances clone it, so the static copy is never written.
        /// </summary>
        private static readonly Color [] m_foreColors = new Color [] 
        {
            Color.Empty,        // 0. Empty indicates default style

            Color.Maroon,       // 1
            Color.DarkGreen,    // 2
            Color.Olive,        // 3
            Color.DarkBlue,     // 4
            Color.Purple,       // 5
            Color.Aquamarine,   // 6
            Color.Red,          // 7
            Color.Green,        // 8
            Color.Yellow,       // 9
            Color.Blue,         // 10
            Color.Magenta,      // 11
            Color.Cyan,         // 12
            Color.CadetBlue,    // 13
            Color.Chartreuse,   // 14
            Color.Chocolate,    // 15
            Color.CornflowerBlue, // 16
            Color.Crimson,      // 17
            Color.DarkCyan,     // 18
            Color.DarkMagenta,  // 19
            Color.DeepPink,     // 20
            Color.Firebrick,    // 21
            Color.Goldenrod,    // 22
            Color.HotPink,      // 23
            Color.Indigo,       // 24
            Color.Lime,         // 25
            Color.Orange,       // 26
            Color.Salmon,       // 27
            Color.SeaGreen,     // 28
            Color.SlateBlue,    // 29
            Color.Teal,         // 30
            Color.Violet,       // 31
            Color.Black,        // 32
            Color.White,        // 33

            Color.Empty         // 34. add this for a custom color choice
        };
        /// <summary>
        /// Background palette with the same layout: 23 entries, with the default at 0 and the
        /// custom slot at 22.
        /// </summary>
        private static readonly Color [] m_backColors = new Color [] 
        {
            Color.Empty,        // 0. Empty indicates default style

            Color.LightPink,    // 1
            Color.LightSalmon,  // 2
            Color.LightCoral,   // 3
            Color.Plum,         // 4
            Color.Gainsboro,    // 5
            Color.LightGray,    // 6
            Color.LightSlateGray, // 7
            Color.PaleTurquoise, // 8
            Color.LightBlue,    // 9
            Color.LightSkyBlue, // 10
            Color.RoyalBlue,    // 11
            Color.Aquamarine,   // 12
            Color.LightGreen,   // 13
            Color.Green,        // 14
            Color.Khaki,        // 15
            Color.Yellow,       // 16
            Color.Orange,       // 17
            Color.Red,          // 18
            Color.DarkViolet,   // 19
            Color.Black,        // 20
            Color.White,        // 21

            Color.Empty         // 22. add this for a custom color choice
        };
        /// <summary>
        /// This control's own copy of one of the shared static arrays, so a custom colour stored in
        /// it leaves every other instance of the same kind alone.
        /// </summary>
        private Color [] m_colorsArray;
        /// <summary>
        /// Always the last index of m_colorsArray; every place that replaces the array recomputes
        /// it, because the dialog and the SelectedColor setter write there.
        /// </summary>
        private int m_customColorIndex;

        /// <summary>
        /// Set by AddIndeterminateColor; it makes index 0 draw as the multiple-values entry and
        /// lets IsIndeterminateColor report true.
        /// </summary>
        private bool m_haveIndeterminateColor;

        /// <summary>
        /// Gates the custom-colour dialog: until a caller sets this true, picking the custom slot
        /// only selects it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public bool Initialized { get; set; }

        public ColorComboBox() : this(false)
        {
        }

        /// <summary>
        /// Hidden keeps the designer from writing the Color entries into generated code; the
        /// constructor and BackgroundColorComboBox fill Items themselves.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new ObjectCollection Items => base.Items;

        private bool m_chooseBackgroundColors;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool BackgroundColorComboBox 
        { 
            get => m_chooseBackgroundColors; 
            // Only a real change rebuilds: a fresh clone of the matching palette replaces the
            // array, discarding any custom colour, and Items is refilled; clearing Items leaves
            // SelectedIndex at -1, which the SelectedColor getter turns back into 0.
            set
            {
                if (m_chooseBackgroundColors != value)
                {
                    m_chooseBackgroundColors = value;
                    m_colorsArray = (Color[])(m_chooseBackgroundColors ? m_backColors : m_foreColors).Clone();
                    m_customColorIndex = m_colorsArray.Length - 1;
                    Items.Clear();
                    foreach (var color in m_colorsArray)
                    {
                        Items.Add(color);
                    }
                }
            }
        }

        /// <summary>
        /// Supplies the swatches shown in the dialog's custom-colour row and is passed whether this
        /// is a background combo; the default returns an empty array.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Func<bool, int []> GetCustomColors { get; set; } = (bool _) => { return new int [0]; };

        /// <summary>
        /// OwnerDrawFixed makes OnDrawItem paint every row, and DropDownList allows only palette
        /// entries to be picked. Setting SelectedIndex to 0 at the end raises SelectedIndexChanged,
        /// which does nothing here because Initialized is still false.
        /// </summary>
        public ColorComboBox(bool chooseBackgroundColor = false)
        {
            m_chooseBackgroundColors = chooseBackgroundColor;
            m_brush = new SolidBrush(Color.Empty);
            DrawMode = DrawMode.OwnerDrawFixed;
            DropDownStyle = ComboBoxStyle.DropDownList;
            SelectedIndexChanged += new EventHandler(ColorComboBox_SelectedIndexChanged);
            this.m_colorsArray = (Color[])(m_chooseBackgroundColors ? m_backColors : m_foreColors).Clone();
            this.m_customColorIndex = m_colorsArray.Length - 1;
            Items.Clear();
            foreach (var color in m_colorsArray)
            {
                Items.Add(color);
            }
            this.SelectedIndex = 0;
        }

        /// <summary>
        /// Puts a new Empty entry in front of the palette, so the former default moves to index 1
        /// and the custom slot to the new last index; for example, foreground indices 0..34 become
        /// 0..35 with the custom slot at 35. Rebuilding Items clears the selection, so a colour
        /// chosen before this call is not kept.
        /// </summary>
        public void AddIndeterminateColor()
        {
            m_haveIndeterminateColor = true;
            // The entries move up one place in a new, longer array.
            var newColorArray = new Color[m_colorsArray.Length + 1];
            newColorArray[0] = Color.Empty;     // indeterminate colors are treated like default colors for drawing purposes
            for (int i = 0; i < m_colorsArray.Length; i++)
            {
                newColorArray[i + 1] = m_colorsArray[i];
            }
            m_colorsArray = newColorArray;
            m_customColorIndex = m_colorsArray.Length - 1;
            Items.Clear();
            foreach (var color in m_colorsArray)
            {
                Items.Add(color);
            }
        }

        /// <summary>
        /// True only when the indeterminate entry has been added and is the current selection.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public bool IsIndeterminateColor => m_haveIndeterminateColor && (SelectedIndex == 0);

        /// <summary>
        /// Opens only when the custom slot is picked after Initialized is set, and starts from the
        /// slot's current colour and the caller's swatches. OK writes the chosen colour into the
        /// slot; Cancel keeps its earlier value. Either way the selection stays on the custom
        /// entry.
        /// </summary>
        private void ColorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Initialized && ((SelectedIndex) == m_customColorIndex))
            {
                using (var dlg = new ColorDialog
                {
                    AllowFullOpen = true,
                    Color = m_colorsArray[m_customColorIndex],
                    CustomColors = GetCustomColors(this.m_chooseBackgroundColors),
                })
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        this.m_colorsArray[m_customColorIndex] = dlg.Color;
                    }
                }
            }            
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color SelectedColor
        {
            get
            {
                // An out-of-range index, such as the -1 left after Items is rebuilt, is reset to
                // 0, so the default entry is returned rather than reading outside the array.
                if ((SelectedIndex < 0) || (SelectedIndex >= m_colorsArray.Length))
                {
                    SelectedIndex = 0;
                }
                return m_colorsArray [SelectedIndex];
            }

            set
            {
                // Empty stays on index 0; after AddIndeterminateColor that is the indeterminate
                // entry rather than the default, which has moved to 1.
                SelectedIndex = 0;
                if (Color.Empty != value)
                {
                    // Matching on RGB alone ignores alpha and the colour name, so a known colour
                    // and an equal ARGB value select the same entry. Empty entries (the default
                    // after AddIndeterminateColor, an unset custom slot) are no colour to match.
                    for (int index = 1; index < m_colorsArray.Length; ++index)
                    {
                        var color = m_colorsArray [index];
                        if (!color.IsEmpty &&
                            value.R == color.R && 
                            value.G == color.G && 
                            value.B == color.B)
                        {
                            // The first match wins; for example, ARGB 255,0,0 selects Red at index
                            // 7 of the foreground palette. The loop also reaches the custom slot,
                            // so an earlier custom colour can match again.
                            this.SelectedIndex = index;
                            break;
                        }
                    }
                    // Still being at 0 means nothing matched, so the value overwrites the custom
                    // slot and that slot is selected; for example, RGB 10,20,30 on a background
                    // combo fills and selects index 22.
                    if (0 == SelectedIndex)
                    {
                        m_colorsArray [m_customColorIndex] = value;
                        SelectedIndex = m_customColorIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Picks a label and a text brush for each row. Index 0 and the custom slot get fixed
        /// labels, and other rows are named after their colour. Unselected colour rows show the
        /// colour itself, and a disabled control greys every label.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();

            m_brush.Color = e.ForeColor;
            string text;

            int index = e.Index;
            // e.Index is -1 when the closed box has no selection; that case is drawn as the
            // default entry.
            if ((index < 0) || (index >= m_colorsArray.Length))
            {
                index = 0;
            }
            if (0 == index)
            {
                text = m_haveIndeterminateColor ? Resource.MultipleValuesComboboxText : Resource.ColorDefault;
            }
            else if (m_customColorIndex == index)
            {
                text = Resource.ColorCustom;
            }
            else
            {
                Color color = m_colorsArray[index];
                text = color.Name;            
                if ((e.State & DrawItemState.Selected) != DrawItemState.Selected)
                {
                    // A background combo fills the row with the colour and picks black or white
                    // text by brightness, so a dark fill still shows its name.
                    if (m_chooseBackgroundColors)
                    {
                        m_brush.Color = color;
                        e.Graphics.FillRectangle(m_brush, e.Bounds);
                        float brightness = GetColorBrightness(color);
                        m_brush.Color = (brightness >= 0.5f) ? Color.Black : Color.White;
                    }
                    else
                    {
                        // White text is drawn over a black fill; other foreground colours are
                        // drawn over the row's normal background.
                        if (color == Color.White)
                        {
                            m_brush.Color = Color.Black;
                            e.Graphics.FillRectangle(m_brush, e.Bounds);
                        }
                        m_brush.Color = color;
                    }
                }
                else
                {
                    // If the item is selected the drop down will paint
                    // the focus rectangle and a contrasting background.
                    // We don't need to FillRectangle in this case.
                    m_brush.Color = Color.White;
                }
                // Only the default entry that AddIndeterminateColor moved to index 1 can reach
                // here as Empty; it is labelled as the default and drawn in the row's own text
                // colour, replacing the colour chosen above.
                if (color == Color.Empty)
                {
                    text = Resource.ColorDefault;
                    m_brush.Color = e.ForeColor;
                }
            }

            e.DrawFocusRectangle();
            // A disabled control overrides every brush choice above with grey text.
            if (!Enabled)
            {
                m_brush.Color = SystemColors.GrayText;
            }
            e.Graphics.DrawString(text, e.Font, m_brush, e.Bounds);
        }

        /// <summary>
        /// Returns a weighted length of the RGB channels, scaled to 0..1. The weights sum to 1, so
        /// a grey gives its channel value over 255: LightGray at 211 gives about 0.83, so its label
        /// is drawn in black. RoyalBlue (65,105,225) gives about 0.43, so its label is drawn in
        /// white.
        /// </summary>
        private static float GetColorBrightness(Color color)
        {
            // https://www.w3.org/TR/AERT/#color-contrast
            return (float) Math.Sqrt(((color.R * color.R) * 0.241) + ((color.G * color.G) * 0.691) + ((color.B * color.B) * 0.068)) / 255.0f;
        }
    }
}
