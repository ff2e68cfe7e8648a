using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

namespace Dialogs
{
	/// <summary>
	/// Owner-drawn list of playlist entries, each row colored by its state
	/// </summary>
	public class PlaylistView:PlaylistControlBase
	{
		/*==========================================================================
		 * VARIABLE
		 *==========================================================================*/
		#region "Variable"
		private ImageList icons;
		private bool tallRows;
		private const int ItemPadding=4;
		private System.Drawing.Imaging.ImageAttributes imageAttributes;
		
		private Bitmap selectionMarker;

		#endregion "Variable"

		/*==========================================================================
		 *  PROPERTIES
		 *==========================================================================*/
		#region "Property"
		public ImageList Icons
		{
			get{
				return this.icons;
			}
			
			set{
				this.icons=value;
			}
		}//ImageList Icons
		
		public bool TallRows
		{
			get{
				return this.tallRows;
				
			}
			set{
				this.tallRows=value;
			}
		}//TallRows : bool
		#endregion "Property"
		
		/*==========================================================================
		 * CONSTRUCTOR
		 *==========================================================================*/
		#region "CONSTRUCTOR"
		public PlaylistView()
		{
			this.icons=null;
			this.tallRows=false;
			this.imageAttributes=new System.Drawing.Imaging.ImageAttributes();
			
			// The marker bitmap is read from an embedded resource of the calling assembly, so that
			// assembly must embed it under this exact name.
			selectionMarker = new Bitmap(Assembly.GetCallingAssembly().GetManifestResourceStream("PelreVia.Images.epBG.gif"));


			this.ownerDraw=true;

			this.ForeColor=System.Drawing.Color.Black;

			// Row height is measured once here from the current Font. Changing Font or TallRows
			// later does not recompute it.
			Graphics graphics=this.CreateGraphics();

			// tallRows was set to false just above, so only the else branch runs at construction.
			// For a 13 px text height and a smaller itemHeight, itemHeight becomes 13+4=17 (the tall form would
			// give 2*13+2=28).
			if (this.tallRows)
				this.itemHeight=2*Math.Max((int)graphics.MeasureString("A",this.Font).Height,this.itemHeight)+2;
			else
				this.itemHeight=Math.Max((int)graphics.MeasureString("A",this.Font).Height,this.itemHeight)+4;
			
			
			
			graphics.Dispose();

		}// constructor
		#endregion "CONSTRUCTOR"
		
		/*==========================================================================
		 * EVENT HANDLER
		 *==========================================================================*/
		#region "Event Handler"
		protected override void DrawOwnerItem(Object a, ItemPaintEventArgs e)
		{
			Brush textBrush;
			
			Rectangle textBounds=e.Bounds;
			textBounds.X+=ItemPadding;
			
			
			// Selected is tested first, so a selected row gets the selection background whatever
			// its sync state. Any state not listed (None, synced) falls through to lime.
			if(e.State == ItemState.Selected)
			{ 
				e.FillBackground();
				textBrush=new SolidBrush(System.Drawing.SystemColors.HighlightText);
			}
			else if (e.State == ItemState.Delete)
			{
				e.FillWithColor(System.Drawing.Color.Red);
				textBrush=new SolidBrush(System.Drawing.SystemColors.HighlightText);
			}
			else if (e.State == ItemState.Modified)
			{
				e.FillWithColor(System.Drawing.Color.Yellow);
				textBrush=new SolidBrush(ForeColor);
			}
			else if (e.State == ItemState.Error)
			{
				e.FillWithColor(System.Drawing.Color.Orange);
				textBrush=new SolidBrush(ForeColor);
			}
			else  
			{	
				e.FillWithColor(System.Drawing.Color.Lime);
				textBrush=new SolidBrush(ForeColor);
			}
			
            // Requires e.Index to be a valid position in base.items holding a PlaylistEntry,
            // otherwise the cast or index throws.
            PlaylistEntry entry=(PlaylistEntry) base.items[e.Index];

			Image icon;
			Rectangle destRect;
			// An ImageIndex of -1 (the entry default) means no icon. Any other value must be valid
			// for icons, and icons must be non-null.
			if(entry.ImageIndex>-1)
			{
				icon=icons.Images[entry.ImageIndex];
				if(icon!=null)	
				{	
					this.imageAttributes.Dispose();
					this.imageAttributes=new System.Drawing.Imaging.ImageAttributes();
					// The icon is drawn at a fixed x of 2, ignoring ItemPadding. Only the text is
					// shifted right by the icon.
					destRect=new Rectangle(2,textBounds.Y+5,icon.Width,icon.Height);
					// The top-left pixel is treated as transparent, so the icon must have its
					// background colour there.
					this.imageAttributes.SetColorKey(GetPixelColor(icon),GetPixelColor(icon));
					e.Graphics.DrawImage(icon,destRect,0,0,icon.Width,icon.Height,GraphicsUnit.Pixel,this.imageAttributes);
					// With a 16 px icon, text starts at Bounds.X + 4 + 18.
					textBounds.X+=icon.Width+2;
				}//if
			}
			textBounds.Y+=ItemPadding;

			e.Graphics.DrawString(entry.Name+" ["+entry.SizeMb+" MB]",e.Font,textBrush,textBounds);
			
			// The second text line starts half a row lower, raised by 3 px so it stays inside the
			// row.
			Rectangle sizedesc=new Rectangle(textBounds.X,textBounds.Y + (textBounds.Height/2) - 3, textBounds.Width,textBounds.Height);

			if (e.State == ItemState.Error)
				e.Graphics.DrawString(entry.InfoText,e.Font,textBrush,sizedesc);
			else if(e.State == ItemState.Delete)
                e.Graphics.DrawString("Deleted on Next Sync. ", e.Font, textBrush, sizedesc);

			// A navy separator is drawn along the bottom edge of every row.
			using (Pen linePen=new Pen(Color.Navy))
				e.Graphics.DrawLine(linePen,0,e.Bounds.Bottom,e.Bounds.Width,e.Bounds.Bottom);
			textBrush.Dispose();

			base.DrawSelectionFocus(a,e);
		}//EntryPainted
		
		/// <summary>
		/// Playlist variant of DrawOwnerItem. It adds a right-aligned marker and a size line, and
		/// uses a three-line layout for Error rows.
		/// </summary>
		protected void DrawPlaylistItem(Object a, ItemPaintEventArgs e)
		{
			Brush textBrush;

			Rectangle textBounds=e.Bounds;
			textBounds.X+=ItemPadding;

			if(e.State == ItemState.Selected)
			{ 
				e.FillBackground();
				textBrush=new System.Drawing.SolidBrush(System.Drawing.SystemColors.HighlightText);
			}
			else if (e.State == ItemState.Delete)
			{
				e.FillWithColor(System.Drawing.Color.Red);
				textBrush=new System.Drawing.SolidBrush(System.Drawing.SystemColors.HighlightText);
			}
			else if (e.State == ItemState.Modified)
			{
				e.FillWithColor(System.Drawing.Color.Yellow);
				textBrush=new System.Drawing.SolidBrush(ForeColor);
			}
			else if (e.State == ItemState.Error)
			{
				e.FillWithColor(System.Drawing.Color.Orange);
				textBrush=new System.Drawing.SolidBrush(ForeColor);
			}
			else  
			{	
				e.FillWithColor(System.Drawing.Color.Lime);
				textBrush=new System.Drawing.SolidBrush(ForeColor);
			}
			
			PlaylistEntry entry=(PlaylistEntry) base.items[e.Index];

			if(entry.ImageIndex>-1)
			{
				Image icon=icons.Images[entry.ImageIndex];
				Image toBitmap = selectionMarker;

				if(icon!=null)	
				{	
					this.imageAttributes.Dispose();
					this.imageAttributes=new System.Drawing.Imaging.ImageAttributes();
					
					Rectangle destRect=new Rectangle(2,textBounds.Y+1,icon.Width,icon.Height);

					// The marker is drawn only for the row whose index equals base.markedIndex,
					// right-aligned against textBounds's width.
					if(base.markedIndex == e.Index)
					{
						this.imageAttributes.SetColorKey(GetPixelColor(toBitmap),GetPixelColor(toBitmap));
						Rectangle destRect2=new Rectangle(textBounds.Width-toBitmap.Width,textBounds.Y,toBitmap.Width,toBitmap.Height);
						e.Graphics.DrawImage(toBitmap,destRect2,0,0,toBitmap.Width,toBitmap.Height,GraphicsUnit.Pixel,this.imageAttributes);
					}


					// The colour key is reset to the icon's own corner pixel, because the marker
					// branch may have keyed on the marker's colour.
					this.imageAttributes.SetColorKey(GetPixelColor(icon),GetPixelColor(icon));
					e.Graphics.DrawImage(icon,destRect,0,0,icon.Width,icon.Height,GraphicsUnit.Pixel,this.imageAttributes);
					textBounds.X+=icon.Width+2;
				}//if
			}

			if (e.State == ItemState.Error)
			{
				e.Graphics.DrawString(entry.Name,e.Font,textBrush,textBounds);
				// Error rows use lines fixed from the bottom (30 px and 16 px up), so the row must
				// be tall enough to fit the name above them.
				Rectangle rect=new Rectangle(textBounds.X,textBounds.Bottom-30,textBounds.Width,textBounds.Height);
				e.Graphics.DrawString("Playlist Size: "+entry.SizeMb+" (MB)",e.Font,textBrush,rect);
				Rectangle rect2=new Rectangle(textBounds.X,textBounds.Bottom-16,textBounds.Width,textBounds.Height);

				SolidBrush infoBrush=new SolidBrush(System.Drawing.SystemColors.HighlightText);
				Font infoFont=new Font("Arial",8,FontStyle.Bold);
				e.Graphics.DrawString(entry.InfoText,infoFont,infoBrush,rect2);					
				infoFont.Dispose();
				infoBrush.Dispose();
			}
			else
			{
				// Other rows get top padding and a two-line layout: name, then the deleted
				// note or the size.
				textBounds.Y+=ItemPadding;
				e.Graphics.DrawString(entry.Name,e.Font,textBrush,textBounds);
				Rectangle rect=new Rectangle(textBounds.X,textBounds.Y+(textBounds.Height/2),textBounds.Width,textBounds.Height);
				if(e.State == ItemState.Delete)
					e.Graphics.DrawString("Deleted on Next Sync. ",e.Font,textBrush,rect);
				else
					e.Graphics.DrawString("Playlist Size: "+entry.SizeMb+" (MB)",e.Font,textBrush,rect);
			}
				
			using (Pen linePen=new Pen(Color.Navy))
				e.Graphics.DrawLine(linePen,0,e.Bounds.Bottom,e.Bounds.Width,e.Bounds.Bottom);
			textBrush.Dispose();

			base.DrawSelectionFocus(a,e);
		}//EntryPainted
		
		/// <summary>
		/// Returns the colour of pixel (0,0), used as the transparency key. It copies the image
		/// into a new Bitmap on every call and releases the copy.
		/// </summary>
		private Color GetPixelColor(Image myImg)
		{
			Bitmap b=new Bitmap(myImg);
			System.Drawing.Color color=b.GetPixel(0,0);
			b.Dispose();
			return color;

		}

		#endregion Event Handler
		
	}//eoclass PlaylistView
}//eonamespace Dialogs
