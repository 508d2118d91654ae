/*
 * An owner-drawn virtual list box that shows either every source line or only the filtered lines,
 * painting each row on demand instead of storing strings. DisplayLines sets the native row count
 * with LB_SETCOUNT, and OnDrawItem maps each row index to a line number through
 * LineNumbersInCollection to fetch text, metadata and filter colours. Selection is read and
 * written with raw list box messages. m_currentlySelectedLineNumber keeps the chosen line across
 * refreshes, and the external VScrollBar is set to TopIndex wherever the view moves. Keyboard,
 * wheel and context menu handlers drive markers, jumps between matches, horizontal scrolling and
 * zoom, and each zoom change rebuilds the font and its row metrics.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TextAnalysisTool.NET
{
	[DesignerCategory( "" )]
	sealed class LineCollectionDisplayListBox : ListBox
	{
		/// <summary>
		/// Win32 list box styles and messages passed to SendMessage and CreateParams; LB_ERR and
		/// LB_ERRSPACE are the failure results that ThrowExceptionOnFailedSendMessageCall rejects.
		/// </summary>
		const int														LBS_HASSTRINGS																= 0x0040;
		const int														LBS_NODATA																		= 0x2000;
		const int														LB_SETSEL																			= 0x0185;
		const int														LB_GETSEL																			= 0x0187;
		const int														LB_GETSELCOUNT																= 0x0190;
		const int														LB_GETSELITEMS																= 0x0191;
		const int														LB_GETCARETINDEX															= 0x019F;
		const int														LB_SETCOUNT																		= 0x01a7;
		const int														LB_ERR																				= -1;
		const int														LB_ERRSPACE																		= -2;
		const int														WM_CHAR																				= 0x0102;
		const int														WM_MOUSEWHEEL																	= 0x020A;
		const int														WS_VSCROLL																		= 0x00200000;
		/// <summary>
		/// One wheel notch; accumulated wheel deltas are turned into whole clicks by dividing by
		/// this.
		/// </summary>
		const int														WHEEL_DELTA																		= 120;
		const int														WM_HSCROLL																		= 0x0114;
		const int														SB_THUMBPOSITION															=    4;
		const int														SB_HORZ																				=    0;
		/// <summary>
		/// Caps the horizontal extent and the horizontal scroll position. Divided by the character
		/// width, it gives m_maxWidthOfTextInCharacters.
		/// </summary>
		const int														MaxWidthOfTextInPixels												= 32000;
		/// <summary>
		/// Padded into sample strings so text measurements give a per-character width for the
		/// current font.
		/// </summary>
		const char													WideCharacter																	= '\u5bbd';

		readonly CTextAnalysisTool					m_textAnalysisTool;
		/// <summary>
		/// Stands in for the native vertical scroll bar, which CreateParams removes; its Maximum is
		/// the row count and its Value mirrors TopIndex.
		/// </summary>
		readonly VScrollBar									m_scrollBar;
		/// <summary>
		/// All lines, and the subset that matches the filters; CurrentDisplayLines chooses between
		/// them according to m_showOnlyFilteredLines.
		/// </summary>
		LineCollection											m_sourceLines;
		LineCollection											m_filteredLines;
		bool																m_showOnlyFilteredLines;
		/// <summary>
		/// Digit count of the source line count, used to pad line numbers in the metadata column;
		/// it is recomputed only when the source collection changes.
		/// </summary>
		int																	m_maximumLineNumberDigits;
		/// <summary>
		/// One brush reused for every fill and label in OnDrawItem by changing its Color, rather
		/// than creating a brush per row.
		/// </summary>
		readonly SolidBrush									m_brush;
		readonly StringFormat								m_stringFormat;
		/// <summary>
		/// A line number rather than a row index, or -1 when nothing is selected. DisplayLines
		/// reselects it when the source lines stay the same, so it survives filter toggles.
		/// </summary>
		int																	m_currentlySelectedLineNumber;
		/// <summary>
		/// Wheel deltas smaller than one notch are carried here until they add up to a full
		/// WHEEL_DELTA.
		/// </summary>
		int																	m_accumulatedWheelDelta;
		ToolTip															m_toolTip;
		/// <summary>
		/// The line whose tooltip is showing; -1 makes the next mouse move rebuild the tooltip.
		/// </summary>
		int																	m_toolTipLineNumber																= -1;
		int																	m_maxWidthOfTextInCharacters;
		float																m_characterWidthInPixels;

		[System.Runtime.InteropServices.DllImport( "user32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto )]
		private static extern IntPtr SendMessage( IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam );

		[System.Runtime.InteropServices.DllImport( "user32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto )]
		private static extern int GetScrollPos( IntPtr hWnd, int nBar );

		[System.Runtime.InteropServices.DllImport( "user32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto )]
		private static extern IntPtr SendMessage( IntPtr hWnd, uint msg, IntPtr wParam, int[] lParam );

		public event														EventHandler<ZoomLevelEventArgs>																											ZoomLevelChanged;
		public event														EventHandler<ShowOnlyFilteredLinesEventArgs>																						ShowOnlyFilteredLinesChanged;

		/// <summary>
		/// Sends to this control's handle and throws on LB_ERR or LB_ERRSPACE, so callers only ever
		/// receive a count or an index.
		/// </summary>
		int CallSendMessage( uint msg, int wParam, int lParam )
		{
			return ThrowExceptionOnFailedSendMessageCall( SendMessage( this.Handle, msg, new IntPtr( wParam ), new IntPtr( lParam ) ).ToInt32() );
		}
		/// <summary>
		/// Overload with an int array buffer, used by LB_GETSELITEMS to receive the selected row
		/// indexes.
		/// </summary>
		int CallSendMessage( uint msg, int wParam, int[] lParam )
		{
			return ThrowExceptionOnFailedSendMessageCall( SendMessage( this.Handle, msg, new IntPtr( wParam ), lParam ).ToInt32() );
		}

		static int ThrowExceptionOnFailedSendMessageCall( int result )
		{
			ToolBox.Utility.ThrowExceptionIf( LB_ERR == result || LB_ERRSPACE == result, "Call to SendMessage(ListBox, ...) failed" );
			return result;
		}

		public LineCollectionDisplayListBox( CTextAnalysisTool textAnalysisTool, VScrollBar scrollBar )
		{
			m_textAnalysisTool						= textAnalysisTool;
			m_scrollBar										= scrollBar;

			m_brush												= new SolidBrush( Color.Empty );

			// Assigned through the overridden Font setter, so ItemHeight and the character width
			// are known before any row is drawn.
			this.Font = CTextAnalysisTool.SafeCreateFont( Settings.FontFamily, Settings.FontSize, Settings.ZoomPercent, null );
			this.BackColor										= Settings.Window;
			// LBS_NODATA leaves the control holding no strings, so every row has to be painted in
			// OnDrawItem.
			DrawMode													= DrawMode.OwnerDrawFixed;
			IntegralHeight										= false;
			HorizontalScrollbar								= true;
			HorizontalExtent									= 0;
			ResizeRedraw											= true;
			ScrollAlwaysVisible								= true;
			// Allows range and multiple selection; the chosen rows are read back through
			// LB_GETSELITEMS.
			SelectionMode											= SelectionMode.MultiExtended;

			m_stringFormat										= new StringFormat( StringFormat.GenericDefault );
			// Stops GDI+ from drawing missing glyphs in the metadata column with another font.
			m_stringFormat.FormatFlags				|= StringFormatFlags.NoFontFallback;

			m_currentlySelectedLineNumber			= -1;

			// The menu is a label followed by one item per marker, from 0 up to maxMark - 1.
			this.ContextMenuStrip							= new ContextMenuStrip();
			this.ContextMenuStrip.Items.Add( new ToolStripLabel( Resource.ToggleMarker ) );
			for( int n=0; n<LineCollection.maxMark; n++ )
				this.ContextMenuStrip.Items.Add( MarkerMenu( n ) );
			// Opening enables the marker items only when at least one row is selected.
			this.ContextMenuStrip.Opening					+= ContextMenuStrip_Opening;

			// A right-button release first selects the row under the pointer, so the menu acts on
			// the row that was clicked.
			MouseUp												+= ContextMenuStripPositioning;

			ConfigureToolTipHelpers();
		}

		/// <summary>
		/// An existing multiple selection that already includes the clicked row is left as it is. A
		/// click below the last row changes nothing.
		/// </summary>
		void ContextMenuStripPositioning( object sender, MouseEventArgs e )
		{
			// If this is anything else than right button going up or control pressed, skip the whole thing
			if( MouseButtons.Right != e.Button )
				return;
			if( ( Control.ModifierKeys & Keys.Control ) == Keys.Control )
				return;
			if( 0 > e.Location.Y )
				return;
			if( e.Location.Y >= this.ClientRectangle.Height )
				return;

			// The row is Y divided by ItemHeight plus TopIndex; for example Y=45, ItemHeight 15
			// and TopIndex 100 give row 103.
			int itemUnderCursor = e.Location.Y/ItemHeight;
			itemUnderCursor += this.TopIndex;
				
			// If the item under cursor is not selected, choose it as selected one
			if( itemUnderCursor < this.CurrentDisplayLines.Count )
			{
				int[] selected = GetSelectedIndexes();
				// The binary search relies on the selected indexes being in ascending order; a
				// negative result means the row is not selected.
				int idx = Array.BinarySearch<int>( selected, itemUnderCursor );

				// If the item is not selected, select it to have menu items work
				if( 0 > idx )
				{
					SelectIndex( itemUnderCursor );
				}
			}
		}

		void ContextMenuStrip_Opening( object sender, System.ComponentModel.CancelEventArgs e )
		{
			bool anyLineSelected = ( 0 < CallSendMessage(LB_GETSELCOUNT, 0, 0) );
			foreach( var menuItem in ( (ContextMenuStrip)sender ).Items )
			{
				// Only FullyEnabledMenuItem entries are switched, so the label at the top is left
				// alone.
				var ourItem = menuItem as FullyEnabledMenuItem;
				if( null != ourItem )
				{
					ourItem.Enabled = anyLineSelected;
				}
			}
		}

		FullyEnabledMenuItem MarkerMenu( int i )
		{
			// Tag carries the zero-based marker index, and the text shows it one-based with an &
			// mnemonic, so marker 0 appears as "&1".
			return( new FullyEnabledMenuItem( string.Format("&{0}",i+1), null, MarkerMenu_Click ) { Tag=i } );
		}

		void MarkerMenu_Click( object sender, EventArgs e )
		{
			FullyEnabledMenuItem tsmi = (FullyEnabledMenuItem)sender;
			// Marks go on the selected lines of whichever collection is currently shown.
			ToggleMarks( (int)tsmi.Tag, this.CurrentDisplayLines );
		}

		/// <summary>
		/// Creates or disposes the tooltip and subscribes or unsubscribes the mouse handlers to
		/// match Settings.ShowFilterToolTip. The null checks let it be called repeatedly, from the
		/// constructor and from RefreshDisplay, without subscribing the handlers twice.
		/// </summary>
		public void ConfigureToolTipHelpers()
		{
			if( Settings.ShowFilterToolTip )
			{
				if( null	== m_toolTip )
				{
					this.MouseMove	+= LineCollectionDisplay_MouseMove;
					this.MouseLeave	+= LineCollectionDisplay_MouseLeave;

					m_toolTip						= new ToolTip() { ToolTipTitle=Resource.FilterToolTipHeader };
				}
			}
			else
			{
				if( null != m_toolTip )
				{
					this.MouseMove	-= LineCollectionDisplay_MouseMove;
					this.MouseLeave	-= LineCollectionDisplay_MouseLeave;

					m_toolTip.Dispose();
					m_toolTip						= null;
				}
			}
		}

		void LineCollectionDisplay_MouseLeave( object sender, EventArgs e )
		{
			// Clearing the line number makes re-entering the same line show its tooltip again.
			m_toolTip.Active				= false;
			m_toolTipLineNumber			= -1;
		}

		void LineCollectionDisplay_MouseMove( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			var lineCollectionDisplay = sender as ListBox;
			if( null != lineCollectionDisplay )
			{
				Point screenPt					= Cursor.Position;
				// The cursor's screen position is converted to client coordinates before the row
				// under it is looked up.
				Point localPt						= PointToClient( screenPt );
				int index								= lineCollectionDisplay.IndexFromPoint( localPt );
				if( ListBox.NoMatches != index )
				{
					var lines							= this.CurrentDisplayLines;
					int lineNumber					= lines.LineNumbersInCollection[ index ];

					// The tooltip is rebuilt only when the pointer reaches a different line, not
					// on every move within the same row.
					if( m_toolTipLineNumber != lineNumber )
					{
						var filterNames						= GetLineFilterNames( lineNumber );

						// A line matched by no including filter gets no tooltip.
						if( 0 == filterNames.Count )
						{
							m_toolTip.Active				= false;
						}
						else
						{
							m_toolTip.SetToolTip( lineCollectionDisplay, string.Join( "\n", filterNames ) );
							m_toolTip.Active				= true;
						}
						m_toolTipLineNumber				= lineNumber;
					}
				}
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				// These styles take effect when the handle is created and turn the control into a
				// no-data list whose row count comes only from LB_SETCOUNT.
				var createParams	= base.CreateParams;
				createParams.Style	|= LBS_NODATA;					// Data are added by code. Allow control to handle nulls
		    createParams.Style	&= ~LBS_HASSTRINGS;		// Data are added by code. Do not internally handle the data.
		    createParams.Style	&= ~WS_VSCROLL;				// Ignore scrollbar. In fact, we're writing our own because of lack of min/max setter in ListBox
				return createParams;
			}
		}

		public bool ShowOnlyFilteredLines
		{
			get
			{
				return m_showOnlyFilteredLines;
			}
			set
			{
				// The display is refreshed only on a real change, and listeners hear of it after
				// the redisplay.
				if( m_showOnlyFilteredLines != value )
				{
					m_showOnlyFilteredLines = value;
					RefreshDisplay();
					ShowOnlyFilteredLinesChanged?.Invoke( this, new ShowOnlyFilteredLinesEventArgs( value ) );
				}
			}
		}

		/// <summary>
		/// Reapplies the colours from Settings and reruns DisplayLines on the same collections.
		/// Passing true forces a full recount rather than a plain repaint.
		/// </summary>
		public void RefreshDisplay()
		{
			this.BackColor						= Settings.Window;
			this.ForeColor						= Settings.WindowText;
			this.DisplayLines( m_sourceLines, m_filteredLines, true );
			this.ConfigureToolTipHelpers();
		}

		/// <summary>
		/// New source lines reset the digit width, the selection and the marker state. When the
		/// same lines are shown unfiltered and no toggle is under way, only a repaint happens.
		/// Otherwise the row count is reset and the earlier selection is restored, or the first
		/// shown line is selected.
		/// </summary>
		public void DisplayLines( LineCollection sourceLines, LineCollection filteredLines, bool showOnlyFilteredLinesChanging )
		{
			bool	linesNotChanged					= ( sourceLines == m_sourceLines );
			// The repaint-only path is taken only while all source lines are shown, because a
			// filtered view's row count may have changed.
			bool	linesAndFilterNotChanged =		linesNotChanged &&
																			!m_showOnlyFilteredLines &&
																			!showOnlyFilteredLinesChanging;

			// The tooltip is hidden because the row under the pointer may now show a different
			// line.
			if( null != m_toolTip )
			{
				m_toolTip.Active				= false;
			}

			m_sourceLines							= sourceLines;
			m_filteredLines						= filteredLines;

			var lines									= this.CurrentDisplayLines;

			if( !linesNotChanged )
			{
				m_maximumLineNumberDigits		= CalculateMaximumLineNumberDigits();
				m_currentlySelectedLineNumber	= -1;

				// Resetting marker use also affects whether OnDrawItem shows the marker column in
				// WhenInUse mode.
				LineCollection.ResetMarkersInUse();
			}

			if( linesAndFilterNotChanged )
			{
				Invalidate();
				return;
			}

			BeginUpdate();
			// The scroll position is kept only for the same lines; a new set starts at the top.
			int oldTopIndex						= linesNotChanged ? this.TopIndex : 0;

			// The extent is measured from MaxDisplayWidth copies of WideCharacter, with both the
			// string length and the measured width capped at MaxWidthOfTextInPixels.
			string widestLine						= string.Empty.PadRight( Math.Min( MaxWidthOfTextInPixels, lines.MaxDisplayWidth ), WideCharacter );
			HorizontalExtent						= Math.Min( MaxWidthOfTextInPixels, TextRenderer.MeasureText( widestLine, this.Font ).Width );

			// The count is set before TopIndex is restored so the old index lies within the new
			// row range.
			CallSendMessage( LB_SETCOUNT, lines.Count, 0 );
			m_scrollBar.Maximum					= lines.Count;
			this.TopIndex							= oldTopIndex;
			m_scrollBar.Value					= this.TopIndex;
			this.EndUpdate();

			if( 0 < lines.Count )
			{
				int newSelection;
				// The earlier line is reused only when the source lines are unchanged;
				// SelectLineNumber moves to the nearest shown line if a filter has hidden it.
				if( linesNotChanged && -1 != m_currentlySelectedLineNumber )
				{
					newSelection					= m_currentlySelectedLineNumber;
				}
				else
				{
					newSelection					= lines.LineNumbersInCollection[ 0 ];
				}

				SelectLineNumber( newSelection );
			}
		}

		/// <summary>
		/// The caret row stands for the selection here, so with several rows selected only one line
		/// is returned; the result is null when nothing is selected.
		/// </summary>
		public string GetSelectedLineText()
		{
			string selectedLine					= null;

			int index									= this.GetSelectedIndex();
			if( -1 != index )
			{
				var lines								= this.CurrentDisplayLines;
				int lineNumber					= lines.LineNumbersInCollection[ index ];
				selectedLine						= lines.GetLineText( lineNumber );
			}

			return( selectedLine );
		}

		public string GetSelectedLinesAsString( bool formatAsHtml )
		{
			var result								= new System.Text.StringBuilder();

			if( formatAsHtml )
			{
				// HTML output wraps everything in a pre block styled with the window colour and
				// the current font size, then adds one coloured span per line.
				result								.AppendFormat( "<pre style=\"background-color:#{0};font-family:monospace;font-size:{1}pt;white-space:pre\">", Settings.Window.ToCssString(), this.Font.SizeInPoints );
			}

			var lines									= this.CurrentDisplayLines;
			// Line numbers are copied only when they are shown and the setting is WhenVisible;
			// otherwise a digit width of 0 is passed.
			int maximumLineNumberDigits	= Settings.ShowLineNumbers && ( Settings.CopyLineNumbers == CopyLineNumbersState.WhenVisible ) ? this.CalculateMaximumLineNumberDigits() : 0;

			foreach( int lineNumber in this.GetSelectedLineNumbers() )
			{
				if( formatAsHtml )
				{
					// Passing false for selected copies the filter colours instead of the
					// highlight colours.
					GetLineColors( lineNumber, false, out Color foreColor, out Color backColor );
					result							.AppendFormat( "<span style=\"background-color:#{1};color:#{2}\">{0}</span>\n", StringExtensions.Escape( lines.GetLineDisplayString( lineNumber, maximumLineNumberDigits, false ) ), backColor.ToCssString(), foreColor.ToCssString() );
				}
				else
				{
					result							.AppendFormat("{0}\r\n", lines.GetLineDisplayString( lineNumber, maximumLineNumberDigits, false ) );
				}
			}

			if( formatAsHtml )
			{
				result								.Append( "</pre>\n");
			}

			// NUL characters in the finished text are replaced with Resource.ReplacementCharacter.
			return result.ToString().Replace("\0",Resource.ReplacementCharacter);
		}

		/// <summary>
		/// Writes every line of the shown collection, not just the selected ones, with a
		/// line-number width of 0, taking the text from m_sourceLines.
		/// </summary>
		public void OutputLinesToStream( System.IO.TextWriter writer )
		{
			int[] linesToOutput							= this.CurrentDisplayLines.LineNumbersInCollection;
			foreach( int lineNumber in linesToOutput )
			{
				writer.WriteLine( m_sourceLines.GetLineDisplayString( lineNumber, 0, false ) );
			}
		}

		/// <summary>
		/// Counts decimal digits by repeated division; for example 12345 lines give 5, and 0 lines
		/// give 0.
		/// </summary>
		int CalculateMaximumLineNumberDigits()
		{
			int numberOfDigits	= 0;
			int temp						= m_sourceLines.Count;
			while( 0 < temp )
			{
				numberOfDigits++;
				temp /= 10;
			}
			return numberOfDigits;
		}

		public bool LinesVisible
		{
			get
			{
				return this.CurrentDisplayLines.Count != 0;
			}
		}

		public int NumberLinesSelected
		{
			get
			{
				return SelectedIndices.Count;
			}
		}

		/// <summary>
		/// Every row index and row count in this class refers to this collection.
		/// </summary>
		LineCollection CurrentDisplayLines
		{
			get
			{
				return m_showOnlyFilteredLines ? m_filteredLines : m_sourceLines;
			}
		}

		public void FindNextMatch( Filter find, bool reverse )
		{
			if( -1 == m_currentlySelectedLineNumber )
				return;

			int matchingLineNumber = this.CurrentDisplayLines.GetNextMatchingLineNumberInCollection( m_currentlySelectedLineNumber, find, reverse );
			if( ( matchingLineNumber < m_currentlySelectedLineNumber && !reverse ) ||
					( matchingLineNumber > m_currentlySelectedLineNumber &&  reverse ) ||
					( matchingLineNumber == m_currentlySelectedLineNumber ) )
			{
				if( Settings.BeepOnSearchEnd )
				{
					System.Media.SystemSounds.Beep.Play();
				}
			}
			// -1 means no match, and the selection stays where it is.
			if( -1 != matchingLineNumber )
			{
				this.SelectLineNumber( matchingLineNumber );
			}
		}

		public void ShowGoToDialog()
		{
			// The dialog is seeded with the current line and the source line count, and
			// SelectLineNumber ignores any number that is not valid.
			using( var goDialog = new GoToDialog( this.m_currentlySelectedLineNumber, this.m_sourceLines.Count ) )
			{
				if( DialogResult.OK == goDialog.ShowDialog( this ) )
					this.SelectLineNumber( goDialog.LineNumber );
			}
		}

		/// <summary>
		/// Keeps the selected line and the top row across a reload, all inside one
		/// BeginUpdate/EndUpdate pair so the control does not repaint part-way.
		/// </summary>
		public void Reload( string fileName )
		{
			this.BeginUpdate();

			// Get the selected line number before things change
			int newSelectedLineNumber			= m_currentlySelectedLineNumber;
			int oldTopIndex								= this.TopIndex;
			m_textAnalysisTool.LoadLinesFromFile( fileName );

			if( -1 != newSelectedLineNumber )
			{
				if( !this.CurrentDisplayLines.IsLineNumberValid( newSelectedLineNumber ) )
				{
					// Line we selected is no longer in use
					int[] selectableLines			= m_sourceLines.LineNumbersInCollection;
					// Falls back to the last entry of the source line numbers, or to -1 when the
					// reloaded collection is empty.
					newSelectedLineNumber			= ( selectableLines.Length != 0 ) ? selectableLines[ selectableLines.Length - 1 ] : -1;
				}

				m_currentlySelectedLineNumber		= newSelectedLineNumber;

				// Only update selection if we're still trying to select a valid line
				if( 0 < this.CurrentDisplayLines.Count )
				{
					this.SelectLineNumber( newSelectedLineNumber );
					// TopIndex is restored after selecting because SelectLineNumber may have
					// scrolled to centre the line.
					this.TopIndex						= oldTopIndex;
					m_scrollBar.Value					= this.TopIndex;
				}
			}

			this.EndUpdate();
		}

		/// <summary>
		/// Toggles marker 0 on every line from firstLine to lastLine inclusive, so lines already
		/// marked become unmarked.
		/// </summary>
		public void MarkLineNumberRange( int firstLine, int lastLine )
		{
			var lines									= this.CurrentDisplayLines;

			for( int n=firstLine; n<=lastLine; n++ )
				lines.LineToggleMark( n, 0 );
		}

		protected override void OnDrawItem( DrawItemEventArgs e )
		{
			// The list box asks for index -1 when there are no rows.
			if( -1 == e.Index )
				return;

			// Mono repaints at once when the colours change, before LB_SETCOUNT has given the
			// row count of newly shown lines; rows past them are drawn after it.
			if( CurrentDisplayLines.Count <= e.Index )
				return;

			// Rows outside the visible clip region are skipped.
			if( !e.Graphics.IsVisible( e.Bounds ) )
				return;

			// Measure maximum number of digits used
			int lineNumber				= CurrentDisplayLines.LineNumbersInCollection[ e.Index ];
			bool showMarkerColumn	= ( Settings.ShowMarkersColumn == ShowMarkersState.Always || ( Settings.ShowMarkersColumn == ShowMarkersState.WhenInUse && LineCollection.MarkersInUse ) );
			// A digit width of 0 is passed when line numbers are hidden.
			string metaData				= m_sourceLines.GetLineMetaDataString( lineNumber, Settings.ShowLineNumbers ? m_maximumLineNumberDigits : 0, showMarkerColumn ); 
			string line						= m_sourceLines.GetLineDisplayString( lineNumber, 0, false );
			const int padding			= 3;

			// Clip all item_bounds to the draw area
			var numbersRect				= new Rectangle( e.Bounds.X, e.Bounds.Y, TextRenderer.MeasureText( metaData, e.Font ).Width + padding*2, TextRenderer.MeasureText( metaData, e.Font ).Height );
			var dataRect					= new Rectangle( numbersRect.Right, e.Bounds.Y, e.Bounds.Width - numbersRect.Width, e.Bounds.Height );
			// The text area intersected with the visible clip bounds; both the background fill and
			// the focus rectangle use it.
			var clipRect					= Rectangle.Intersect( dataRect, Rectangle.Ceiling( e.Graphics.VisibleClipBounds ) );

			bool isSelected				= ( DrawItemState.Selected == ( DrawItemState.Selected & e.State ) );
			GetLineColors( lineNumber, isSelected, out Color foreColor, out Color backColor );

			m_brush.Color					= backColor;
			e.Graphics.FillRectangle( m_brush, clipRect );

			m_brush.Color					= Settings.GrayBackground;
			e.Graphics.FillRectangle( m_brush, numbersRect );
			m_brush.Color					= Settings.GrayText;
			e.Graphics.DrawString( metaData, e.Font, m_brush, new PointF(numbersRect.X+padding,numbersRect.Y), m_stringFormat );

			// Lines longer than m_maxWidthOfTextInCharacters are cut and formatted with the
			// truncation message, so the drawn text stays near MaxWidthOfTextInPixels.
			if( m_maxWidthOfTextInCharacters < line.Length )
			{
				const string lineTooLongText = Resource.TruncatedLineMessage;
				line						= string.Format( Resource.TruncatedLineFormat, line.Substring( 0, m_maxWidthOfTextInCharacters - lineTooLongText.Length - Resource.TruncatedLineFormat.Length ), lineTooLongText );
			}
			// NoPrefix makes & characters draw literally instead of as mnemonics.
			TextRenderer.DrawText( e.Graphics, line, e.Font, dataRect, foreColor, backColor, TextFormatFlags.NoPrefix );

			// Draw focus rect for clipbounds
			var focusArgs							= new DrawItemEventArgs( e.Graphics, e.Font, clipRect, e.Index, e.State, e.ForeColor, e.BackColor );
			focusArgs.DrawFocusRectangle();
		}

		/// <summary>
		/// Selection colours take priority. Otherwise lines outside the filtered set are gray, and
		/// matching lines take the colours of the first enabled, non-excluding filter in
		/// FilterCollection order that contains them. An empty colour on that filter keeps the
		/// default for that channel, so a filter with only a background colour leaves the text in
		/// WindowText.
		/// </summary>
		void GetLineColors( int lineNumber, bool selected, out Color foreColor, out Color backColor )
		{
			if( selected )
			{
				foreColor				= Settings.HighlightText;
				backColor				= Settings.Highlight;
			}
			else
			{
				bool isMatchingLine	= m_filteredLines.IsLineNumberInCollection( lineNumber );
				foreColor						= isMatchingLine ? Settings.WindowText : Settings.GrayText;
				backColor						= Settings.Window;

				if( isMatchingLine )
				{
					foreach( Filter f in m_textAnalysisTool.FilterCollection.Filters )
					{
						if( f.Enabled
							&&
							!f.Excluding
							&&
							null != f.FilteredLines
							&&
							f.FilteredLines.IsLineNumberInCollection( lineNumber )
							)
						{
							if( Color.Empty != f.ForegroundColor )
							{
								foreColor				= f.ForegroundColor;
							}
							if( Color.Empty != f.BackgroundColor )
							{
								backColor				= f.BackgroundColor;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds one entry per enabled, including filter that matches the line. Each entry is
		/// labelled by the filter's position: a to z for the first 26 positions, and the number
		/// after that.
		/// </summary>
		List<string> GetLineFilterNames( int lineNumber )
		{
			var result = new List<string>();
			if( m_filteredLines.IsLineNumberInCollection( lineNumber ) )
			{
				int filterIndex = 0;
				foreach( Filter f in m_textAnalysisTool.FilterCollection.Filters )
				{
					if( f.Enabled
						&&
						!f.Excluding
						&&
						null != f.FilteredLines
						&&
						f.FilteredLines.IsLineNumberInCollection( lineNumber )
						)
					{
						string letter = ( filterIndex < 26 ) ? ( (char)( 'a' + filterIndex ) ).ToString() : filterIndex.ToString();
						if( string.IsNullOrEmpty( f.Description ) )
						{
							result.Add( string.Format( Resource.UnnamedFilterLineTooltip, letter ) );
						}
						else
						{
							result.Add( string.Format( Resource.NamedFilterLineTooltip, f.Description, letter ) );
						}
					}
					// The counter also advances for filters that are skipped, so letters follow
					// list positions, the same positions that the A to Z keys in OnKeyDown index.
					filterIndex++;
				}
			}

			return result;
		}

		public void SelectAll()
		{
			// LB_SETSEL with 1 and -1 selects every row. OnSelectedIndexChanged is called directly
			// so the stored line number and the scroll bar follow.
			CallSendMessage( LB_SETSEL, 1, -1 );
			this.OnSelectedIndexChanged( EventArgs.Empty );
		}

		/// <summary>
		/// Invalid numbers are ignored. The method clears the selection, finds the row of the
		/// nearest line in the shown collection, centres it if it is off screen, and selects it.
		/// With 20 visible rows and target row 500, TopIndex becomes 490. The stored line number is
		/// the requested one, even when a nearer line was highlighted.
		/// </summary>
		public void SelectLineNumber( int number )
		{
			if( this.CurrentDisplayLines.IsLineNumberValid( number ) )
			{
				// LB_SETSEL with 0 and -1 clears every row.
				CallSendMessage( LB_SETSEL, 0, -1 );

				int selectedIndex						= this.CurrentDisplayLines.GetIndexOfLineNumber( this.CurrentDisplayLines.GetNearestLineNumberInCollection( number ) );

				int numberOfLineDisplayed	= this.ClientSize.Height / this.ItemHeight;
				if( selectedIndex < this.TopIndex || this.TopIndex + numberOfLineDisplayed <= selectedIndex )
				{
					TopIndex						= Math.Max( selectedIndex - numberOfLineDisplayed/2, 0 );
					m_scrollBar.Value		= TopIndex;
				}

				CallSendMessage( LB_SETSEL, 1, selectedIndex );
				m_currentlySelectedLineNumber		= number;
			}
		}

		/// <summary>
		/// Selects one row by index and raises the selection-changed handling so the stored line
		/// number follows the row.
		/// </summary>
		public void SelectIndex( int index )
		{
			CallSendMessage( LB_SETSEL, 0, -1 );
			CallSendMessage( LB_SETSEL, 1, index );
			this.OnSelectedIndexChanged( EventArgs.Empty );
		}

		/// <summary>
		/// When any row is selected, the caret row counts as the selected one; otherwise the result
		/// is -1.
		/// </summary>
		int GetSelectedIndex()
		{
			int index			= -1;
			if( 0 != CallSendMessage( LB_GETSELCOUNT, 0, 0 ) )
			{
				index					= CallSendMessage( LB_GETCARETINDEX, 0, 0 );
			}
			return index;
		}

		protected override void OnSelectedIndexChanged( EventArgs e )
		{
			int index = GetSelectedIndex();
			if( -1 != index )
			{
				// The caret row is mapped back to its line number in the shown collection.
				m_currentlySelectedLineNumber	= CurrentDisplayLines.LineNumbersInCollection[ index ];
				// Keeps the external scrollbar on the top row as the keyboard moves the selection
				// and the view with it.
				m_scrollBar.Value							= this.TopIndex;
			}
			base.OnSelectedIndexChanged( e );
		}

		protected override void OnResize( EventArgs e )
		{
			// One page equals the number of whole rows that fit; 300 pixels of client height with
			// 15-pixel rows gives 20.
			m_scrollBar.LargeChange = this.ClientSize.Height / this.ItemHeight;
		}

		/// <summary>
		/// Converts the selected row indexes into line numbers of the shown collection, in the same
		/// order.
		/// </summary>
		int[] GetSelectedLineNumbers()
		{
			int[] selected								= this.GetSelectedIndexes();
			var selectedLineNumbers				= new int[ selected.Length ];
			int[] lineNumbersInCollection	= this.CurrentDisplayLines.LineNumbersInCollection;
			for( int n=0; n<selected.Length; n++ )
			{
				selectedLineNumbers[n]			= lineNumbersInCollection[ selected[n] ];
			}
			return( selectedLineNumbers );
		}

		int[] GetSelectedIndexes()
		{
			int numberSelected = CallSendMessage( LB_GETSELCOUNT, 0, 0 );
			var indices				= new int[ numberSelected ];
			// Throws if LB_GETSELITEMS fills a different number of indexes than LB_GETSELCOUNT
			// reported.
			ToolBox.Utility.ThrowExceptionIf( !( numberSelected == CallSendMessage( LB_GETSELITEMS, numberSelected, indices ) ), "LB_GETSELITEMS returned an unexpected value." );
			return indices;
		}

		/// <summary>
		/// Walks the rows in a circle, starting next to selectedIndex. It selects the first line
		/// marked by matchMarker (when not -1) or contained in matchFilter (when not null), and
		/// stops after one full loop. Going backward from row 0 of 10 rows gives (0-1+10)%10 = 9.
		/// The starting row is tested last.
		/// </summary>
		void SelectNextMatchingLine( LineCollection currentDisplayLines, int selectedIndex, int matchMarker, Filter matchFilter, bool backward )
		{
			int[] lines				= currentDisplayLines.LineNumbersInCollection;
			int numberOfItems	= lines.Length;
			int i							= selectedIndex;
			int step					= backward ? -1 : 1; 
			while( true )
			{
				i						= ( i + step + numberOfItems ) % numberOfItems;
				int lineNumber			= lines[ i ];
				if( ( -1 != matchMarker && currentDisplayLines.IsLineMarkedBy( lineNumber, matchMarker ) ) ||
						( null != matchFilter && matchFilter.FilteredLines.IsLineNumberInCollection( lineNumber ) ) )
				{
					SelectLineNumber( lineNumber );
					break;
				}
				else
				if( i == selectedIndex )
				{
					// no matches found -- ignore search
					break;
				}
			}
		}

		/// <summary>
		/// Toggles the marker on every selected line. If the filter collection reports that the
		/// marker change matters to it, filtering is rerun; otherwise the control only repaints.
		/// </summary>
		void ToggleMarks( int marker, LineCollection currentDisplayLines )
		{
			int[] selectedLines				= this.GetSelectedLineNumbers();
			foreach( int lineNumber in selectedLines )
			{
				currentDisplayLines.LineToggleMark( lineNumber, marker );
			}
			if( m_textAnalysisTool.FilterCollection.MarkersChanged( marker ) )
			{
				m_textAnalysisTool.FiltersChanged( false );
			}
			else
			{
				Invalidate();
			}
		}

		/// <summary>
		/// Lets other controls forward key presses to this list's handling.
		/// </summary>
		public void CallOnKeyDown( KeyEventArgs e )
		{
			OnKeyDown( e );
		}

		/// <summary>
		/// Shortcut handling runs first, then base.OnKeyDown, so the list box's own navigation keys
		/// still work afterwards.
		/// </summary>
		protected override void OnKeyDown( KeyEventArgs e )
		{
			int selectedIndex					= this.GetSelectedIndex();
			var currentDisplayLines		= CurrentDisplayLines;

			// Modifiers are stripped here and read separately from e.Control, e.Shift and e.Alt.
			Keys key									= Keys.KeyCode & e.KeyData;
			switch( key )
			{
				// Jump between marked lines
				case Keys.Space:
				{
					// Only allow jumping when we've got a selected index and some lines in collection
					if( !e.Control && !e.Alt && -1 != selectedIndex && m_filteredLines.Count > 0 )
					{		
						int nextLineNumberInCollection;
						int previousLineNumberInCollection;

						// Gives the neighbours of the selected line within the filtered set; Shift
						// chooses the previous one.
						m_filteredLines.GetNextLineNumberInCollection( currentDisplayLines.LineNumbersInCollection[ selectedIndex ],
																													 out previousLineNumberInCollection,
																												   out nextLineNumberInCollection );
						SelectLineNumber( e.Shift ? previousLineNumberInCollection : nextLineNumberInCollection );
					}
					break;
				}

				// Jump between markers and toggle markers
				case Keys.D1:
				case Keys.D2:
				case Keys.D3:
				case Keys.D4:
				case Keys.D5:
				case Keys.D6:
				case Keys.D7:
				case Keys.D8:
				{
					// D1 to D8 map to markers 0 to 7; Shift searches backward.
					int marker = key - Keys.D1;

					// Search for next match based in marker
					if( !e.Control && !e.Alt && -1 != selectedIndex )
					{
						SelectNextMatchingLine( currentDisplayLines, selectedIndex, marker, null, e.Shift );
					}
					// Toggle marks on selected lines
					else if( !e.Shift && e.Control && !e.Alt )
					{
						ToggleMarks( marker, currentDisplayLines );
					}
					break;
				}

				// Jump between filtered lines and filter toggling
				case Keys.A:
				case Keys.B:
				case Keys.C:
				case Keys.D:
				case Keys.E:
				case Keys.F:
				case Keys.G:
				case Keys.H:
				case Keys.I:
				case Keys.J:
				case Keys.K:
				case Keys.L:
				case Keys.M:
				case Keys.N:
				case Keys.O:
				case Keys.P:
				case Keys.Q:
				case Keys.R:
				case Keys.S:
				case Keys.T:
				case Keys.U:
				case Keys.V:
				case Keys.W:
				case Keys.X:
				case Keys.Y:
				case Keys.Z:
				{
					// A to Z map to filter positions 0 to 25, and letters beyond the number of
					// filters are ignored.
					int filterToWorkWith = key - Keys.A;
					if( filterToWorkWith < m_textAnalysisTool.FilterCollection.Filters.Count )
					{
						var filter			= (Filter)m_textAnalysisTool.FilterCollection.Filters[ filterToWorkWith ];

						// If nothing is selected, pressing A..Z will do nothing here
						if( !e.Control && !e.Alt && -1 != selectedIndex )
						{
							// FilteredLines is refreshed before the search because
							// SelectNextMatchingLine reads it.
							filter.FilterLines();
							SelectNextMatchingLine( currentDisplayLines, selectedIndex, -1, filter, e.Shift );
						}
						// Toggle filter (works even if there are no lines selected)
						else if( e.Shift && e.Control && !e.Alt )
						{
							// Ctrl+Shift+letter switches the filter on or off.
							m_textAnalysisTool.FilterCollection.SetEnable( filter, !filter.Enabled );
						}
					}
					break;
				}

				// Zoom in
				case Keys.Add:
				case Keys.Oemplus:
				case Keys.OemCloseBrackets:
				{
					// Zoom keys act only with Control held.
					if( e.Control )
					{
						ZoomIn();
					}
					break;
				}

				// Zoom out
				case Keys.Subtract:
				case Keys.OemMinus:
				case Keys.OemOpenBrackets:
				{
					if( e.Control )
					{
						ZoomOut();
					}
					break;
				}

				// Reset zoom
				case Keys.NumPad0:
				case Keys.Multiply:
				{
					if( e.Control )
					{
						ResetZoom();
					}
					break;
				}
			}

			base.OnKeyDown( e );
		}

		/// <summary>
		/// Character messages are reported as handled and never reach the native list box, so
		/// letters and digits act only through OnKeyDown.
		/// </summary>
		protected override bool ProcessKeyMessage( ref Message m )
		{
			return ( WM_CHAR == m.Msg || base.ProcessKeyMessage( ref m ) );
		}

		/// <summary>
		/// Wheel messages are handled entirely here and are not passed to base.WndProc.
		/// </summary>
		protected override void WndProc( ref Message m )
		{
			switch( m.Msg )
			{
				case WM_MOUSEWHEEL:
				{
					// The high word of WParam is the signed wheel delta, and the arithmetic shift
					// keeps its sign; a high word of 0xFF88 gives -120.
					int delta						= (int)(long)m.WParam >> 16;
					m_accumulatedWheelDelta			+= delta;
					if( WHEEL_DELTA <= Math.Abs( m_accumulatedWheelDelta ) )
					{
						int wheelClicks				= m_accumulatedWheelDelta/WHEEL_DELTA;
						// The remainder keeps its sign; an accumulated 200 gives one click and
						// carries 80.
						m_accumulatedWheelDelta		%= WHEEL_DELTA;

						// ModifierKeys is compared for equality, so Ctrl+Shift falls through to
						// vertical scrolling.
						if( Keys.Control == Control.ModifierKeys )
						{
							if( wheelClicks > 0 )
							{
								ZoomIn();
							}
							else
							if( wheelClicks < 0 )
							{
								ZoomOut();
							}
						}
						else if( Keys.Shift == Control.ModifierKeys )
						{
							int currentPos	= GetScrollPos( this.Handle, SB_HORZ );
							int charactersPerWheelClick	= 25;
							// Each click moves 25 character widths, and a positive delta moves
							// left; at 7.5 pixels per character that is 187 pixels per click.
							int scrollDistance		= wheelClicks * (int)( this.m_characterWidthInPixels * charactersPerWheelClick );
							int horizPos	= Math.Max( 0, currentPos - scrollDistance );
							horizPos		= Math.Min( horizPos, MaxWidthOfTextInPixels );
							// SB_THUMBPOSITION goes in the low word and the new position in the
							// high word of wParam.
							CallSendMessage( WM_HSCROLL, SB_THUMBPOSITION | ( ( horizPos & 0xFFFF) << 16 ), 0 );
						}
						else
						{
							// Three rows per click, upward for positive deltas, clamped at the
							// first row.
							int index					= Math.Max( this.TopIndex - wheelClicks*3, 0 );
							if( this.TopIndex != index )
							{
								this.TopIndex			= index;
								m_scrollBar.Value		= this.TopIndex;
							}
						}
					}
					break;
				}
				default:
				{
					base.WndProc( ref m );
					break;
				}
			}
		}            

		protected override void OnHandleDestroyed( EventArgs e )
		{
			Items.Clear();
			base.OnHandleDestroyed( e );
		}

		/// <summary>
		/// Rebuilds the font in the same family at the current zoom, redisplays, and asks the main
		/// tool to update the other UI fonts.
		/// </summary>
		public float FontSize
		{
			get
			{
				return this.Font.Size;
			}
			set
			{
				if( this.Font.Size != value )
				{
					this.Font = CTextAnalysisTool.SafeCreateFont( this.Font.FontFamily.Name, value, Settings.ZoomPercent, this.Font );
					this.RefreshDisplay();
					m_textAnalysisTool.UpdateUIFonts( Settings.FontSize, Settings.ZoomPercent );
				}
			}
		}

		/// <summary>
		/// Measures 100 wide characters to get the row height and the average character width. For
		/// example, a width of 800 gives 8.0 pixels and 32000 / 8 = 4000 characters. Both are set
		/// before base.Font, and ZoomLevelChanged is raised with the current zoom percent.
		/// </summary>
		public override Font Font
		{
			set
			{
				this.BeginUpdate();

				int numberOfCharactersMeasured	= 100;
				string textToMeasure						= string.Empty.PadRight( numberOfCharactersMeasured, WideCharacter );
				Size extentSize							= TextRenderer.MeasureText( textToMeasure, value );
				this.ItemHeight							= extentSize.Height;
				this.m_characterWidthInPixels			= extentSize.Width / (float)numberOfCharactersMeasured;
				m_maxWidthOfTextInCharacters			= (int)( MaxWidthOfTextInPixels / m_characterWidthInPixels );

				base.Font								= value;
				this.EndUpdate();

				ZoomLevelChanged?.Invoke( this, new ZoomLevelEventArgs( ZoomPercent ) );
			}
		}

		public void ResetZoom()
		{
			ZoomPercent						= 100;
		}

		public void ZoomIn()
		{
			// Zoom moves in steps of 10 percentage points from the stored setting.
			ZoomPercent						= Settings.ZoomPercent + 10;
		}

		public void ZoomOut()
		{
			ZoomPercent						= Settings.ZoomPercent - 10;
		}

		public int ZoomPercent
		{
			get
			{
				return Settings.ZoomPercent;
			}
			// The value is stored before it is compared, so the change check uses whatever
			// Settings.ZoomPercent gives back. Only a real change rebuilds the font, redisplays
			// and updates the other UI fonts.
			set
			{ 
				int previousZoomPercent		= Settings.ZoomPercent;
				Settings.ZoomPercent		= value;
				if( Settings.ZoomPercent != previousZoomPercent )
				{
					this.Font = CTextAnalysisTool.SafeCreateFont( this.Font.FontFamily.Name, Settings.FontSize, Settings.ZoomPercent, this.Font );
					RefreshDisplay();
					m_textAnalysisTool.UpdateUIFonts( Settings.FontSize, Settings.ZoomPercent );
				}
			}
		}

		/// <summary>
		/// Carries the zoom percent that the Font setter reports.
		/// </summary>
		public class ZoomLevelEventArgs : EventArgs
		{
			public ZoomLevelEventArgs( float zoomLevel )
			{
				ZoomLevel = zoomLevel;
			}
			public float ZoomLevel { get; private set; }
		}

		/// <summary>
		/// Carries the new ShowOnlyFilteredLines value after the display has been refreshed.
		/// </summary>
		public class ShowOnlyFilteredLinesEventArgs : EventArgs
		{
			public ShowOnlyFilteredLinesEventArgs( bool showOnlyFilteredLines )
			{
				ShowOnlyFilteredLines = showOnlyFilteredLines;
			}
			public bool ShowOnlyFilteredLines { get; private set; }
		}
	}
}
