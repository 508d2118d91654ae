// Stand-in for Windows' user32.dll when the program runs under Mono (Linux). libuser32.so
// exports SendMessage and GetScrollPos and hands each call to the methods below, which do
// the few list-box messages LineCollectionDisplayListBox sends on Mono's own ListBox.
// Mono keeps the caret, the anchor, the selection list and the horizontal scroll bar in
// non-public members of ListBox; they are reached by reflection.
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace User32StandIn
{
	static class User32
	{
		const uint													LB_SETSEL																			= 0x0185;
		const uint													LB_GETSELCOUNT																= 0x0190;
		const uint													LB_GETSELITEMS																= 0x0191;
		const uint													LB_GETCARETINDEX															= 0x019F;
		const uint													LB_SETCOUNT																		= 0x01a7;
		const uint													WM_HSCROLL																		= 0x0114;
		const int														SB_THUMBPOSITION															=    4;
		const int														SB_HORZ																				=    0;
		const int														LB_ERR																				= -1;

		const BindingFlags									NonPublic																			= BindingFlags.NonPublic | BindingFlags.Instance;
		static readonly FieldInfo						s_anchor																			= typeof( ListBox ).GetField( "anchor", NonPublic );
		static readonly FieldInfo						s_hScrollBar																	= typeof( ListBox ).GetField( "hscrollbar", NonPublic );
		static readonly PropertyInfo				s_focusedItem																	= typeof( ListBox ).GetProperty( "FocusedItem", NonPublic );
		static readonly FieldInfo						s_selection																		= typeof( ListBox.SelectedIndexCollection ).GetField( "selection", NonPublic );
		static readonly FieldInfo						s_sortingNeeded																= typeof( ListBox.SelectedIndexCollection ).GetField( "sorting_needed", NonPublic );
		static readonly MethodInfo					s_addCore																			= typeof( ListBox.SelectedIndexCollection ).GetMethod( "AddCore", NonPublic );
		static readonly MethodInfo					s_removeCore																	= typeof( ListBox.SelectedIndexCollection ).GetMethod( "RemoveCore", NonPublic );
		static readonly MethodInfo					s_clearCore																		= typeof( ListBox.SelectedIndexCollection ).GetMethod( "ClearCore", NonPublic );

		// Called from libuser32.so; an exception there comes back to the caller as LB_ERR.
		static IntPtr SendMessage( IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam )
		{
			var listBox			= (ListBox)Control.FromHandle( hWnd );
			var selected		= listBox.SelectedIndices;
			switch( msg )
			{
				case LB_SETCOUNT:
				{
					// Mono has no data-less list box, so the rows become placeholder items;
					// OnDrawItem draws them from the program's own data. Clearing this way does not
					// raise SelectedIndexChanged.
					var placeholders	= new object[ wParam.ToInt32() ];
					var placeholder		= new object();
					for( int n=0; n<placeholders.Length; n++ )
						placeholders[n]	= placeholder;
					listBox.Items.Clear();
					listBox.Items.AddRange( placeholders );
					return IntPtr.Zero;
				}
				case LB_SETSEL:
				{
					// Unlike SetSelected, these do not raise SelectedIndexChanged, as LB_SETSEL
					// does not.
					int index					= lParam.ToInt32();
					if( -1 == index )
					{
						if( IntPtr.Zero == wParam )
						{
							s_clearCore.Invoke( selected, null );
						}
						else
						{
							// One AddCore per row would search the selection each time.
							var selection		= (ArrayList)s_selection.GetValue( selected );
							selection.Clear();
							for( int n=0; n<listBox.Items.Count; n++ )
								selection.Add( n );
							s_sortingNeeded.SetValue( selected, false );
							listBox.Invalidate();
						}
					}
					else
					if( IntPtr.Zero == wParam )
					{
						s_removeCore.Invoke( selected, new object[] { index } );
					}
					else
					{
						// Selecting one row also makes it the caret and the anchor for Shift+click.
						s_addCore.Invoke( selected, new object[] { index } );
						s_focusedItem.SetValue( listBox, index, null );
						s_anchor.SetValue( listBox, index );
					}
					return IntPtr.Zero;
				}
				case LB_GETSELCOUNT:
				{
					return new IntPtr( selected.Count );
				}
				case LB_GETSELITEMS:
				{
					// Fills at most wParam entries of the caller's int[], in ascending order.
					var indices				= new int[ selected.Count ];
					selected.CopyTo( indices, 0 );
					Array.Sort( indices );
					int count					= Math.Min( indices.Length, wParam.ToInt32() );
					Marshal.Copy( indices, 0, lParam, count );
					return new IntPtr( count );
				}
				case LB_GETCARETINDEX:
				{
					// Mono has no caret row until one is clicked or set; Windows starts at row 0.
					return new IntPtr( Math.Max( 0, (int)s_focusedItem.GetValue( listBox, null ) ) );
				}
				case WM_HSCROLL:
				{
					if( SB_THUMBPOSITION == ( wParam.ToInt32() & 0xFFFF ) )
					{
						// Clamped to the scrollable range, as Windows does.
						var scrollBar			= (ScrollBar)s_hScrollBar.GetValue( listBox );
						int position			= ( wParam.ToInt32() >> 16 ) & 0xFFFF;
						scrollBar.Value		= Math.Max( scrollBar.Minimum, Math.Min( position, scrollBar.Maximum - scrollBar.LargeChange + 1 ) );
						// Mono shifts the old pixels and repaints only part of the rows; all are repainted.
						listBox.Invalidate();
					}
					return IntPtr.Zero;
				}
			}
			return new IntPtr( LB_ERR );
		}

		static int GetScrollPos( IntPtr hWnd, int nBar )
		{
			var listBox			= (ListBox)Control.FromHandle( hWnd );
			var scrollBar		= (ScrollBar)s_hScrollBar.GetValue( listBox );
			return ( SB_HORZ == nBar && scrollBar.Visible ) ? scrollBar.Value : 0;
		}
	}
}
