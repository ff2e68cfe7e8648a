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


			this.rf=true;

			this.ForeColor=System.Drawing.Color.Black;

			// Row height is measured once here from the current Font. Changing Font or TallRows
			// later does not recompute it.
			Graphics obtTxtGraphics=this.CreateGraphics();

			// tallRows was set to false just above, so only the else branch runs at construction.
			// For a 13 px text height and a smaller ri, ri becomes 13+4=17 (the tall form would
			// give 2*13+2=28).
			if (this.tallRows)
				this.ri=(int)2*Math.Max((int)obtTxtGraphics.MeasureString("A",this.Font).Height,this.ri)+2;
			else
				this.ri=Math.Max((int)obtTxtGraphics.MeasureString("A",this.Font).Height,this.ri)+4;
			
			
			
			obtTxtGraphics.Dispose();

		}// constructor
		#endregion "CONSTRUCTOR"
		
		/*==========================================================================
		 * EVENT HANDLER
		 *==========================================================================*/
		#region "Event Handler"
		protected override void DrawOwnerItem(Object a, ItemPaintEventArgs e)
		{
			Brush obtTxtBrush;
			
			Rectangle obtEntry=e.Bounds;
			obtEntry.X+=ItemPadding;
			
			
			// Selected is tested first, so a selected row gets the selection background whatever
			// its sync state. Any state not listed (None, synced) falls through to lime.
			if(e.State == ItemState.Selected)
			{ 
				e.FillBackground();
				obtTxtBrush=new SolidBrush(System.Drawing.SystemColors.HighlightText);
			}
			else if (e.State == ItemState.Delete)
			{
				e.FillWithColor(System.Drawing.Color.Red);
				obtTxtBrush=new SolidBrush(System.Drawing.SystemColors.HighlightText);
			}
			else if (e.State == ItemState.Modified)
			{
				e.FillWithColor(System.Drawing.Color.Yellow);
				obtTxtBrush=new SolidBrush(ForeColor);
			}
			else if (e.State == ItemState.Error)
			{
				e.FillWithColor(System.Drawing.Color.Orange);
				obtTxtBrush=new SolidBrush(ForeColor);
			}
			else  
			{	
				e.FillWithColor(System.Drawing.Color.Lime);
				obtTxtBrush=new SolidBrush(ForeColor);
			}
			
            // Requires e.Index to be a valid position in base.rh holding a PlaylistEntry,
            // otherwise the cast or index throws.
            PlaylistEntry obtVideo=(PlaylistEntry) base.rh[e.Index];

			Image obtImage;
			Rectangle destRect;
			// An ImageIndex of -1 (the entry default) means no icon. Any other value must be valid
			// for icons, and icons must be non-null.
			if(obtVideo.ImageIndex>-1)
			{
				obtImage=icons.Images[obtVideo.ImageIndex];
				if(obtImage!=null)	
				{	
					this.imageAttributes.Dispose();
					this.imageAttributes=new System.Drawing.Imaging.ImageAttributes();
					// The icon is drawn at a fixed x of 2, ignoring ItemPadding. Only the text is
					// shifted right by the icon.
					destRect=new Rectangle((int)0+2,obtEntry.Y+5,obtImage.Width,obtImage.Height);
					// The top-left pixel is treated as transparent, so the icon must have its
					// background colour there.
					this.imageAttributes.SetColorKey(GetPixelColor(obtImage),GetPixelColor(obtImage));
					e.Graphics.DrawImage(obtImage,destRect,0,0,obtImage.Width,obtImage.Height,GraphicsUnit.Pixel,this.imageAttributes);
					// With a 16 px icon, text starts at Bounds.X + 4 + 18.
					obtEntry.X+=(int)(obtImage.Width+2);
				}//if
			}
			obtEntry.Y+=ItemPadding;

			e.Graphics.DrawString(obtVideo.Name+" ["+obtVideo.SizeMb+" MB]",e.Font,obtTxtBrush,obtEntry);
			
			// The second text line starts half a row lower, raised by 3 px so it stays inside the
			// row.
			Rectangle sizedesc=new Rectangle(obtEntry.X,obtEntry.Y + (obtEntry.Height/2) - 3, obtEntry.Width,obtEntry.Height);

			if (e.State == ItemState.Error)
				e.Graphics.DrawString(obtVideo.InfoText,e.Font,obtTxtBrush,sizedesc);
			else if(e.State == ItemState.Delete)
                e.Graphics.DrawString("Deleted on Next Sync. ", e.Font, obtTxtBrush, sizedesc);

			// A navy separator is drawn along the bottom edge of every row.
			using (Pen obtLinePen=new Pen(Color.Navy))
				e.Graphics.DrawLine(obtLinePen,0,e.Bounds.Bottom,e.Bounds.Width,e.Bounds.Bottom);
			obtTxtBrush.Dispose();

			base.dd(a,e);
		}//EntryPainted
		
		/// <summary>
		/// Playlist variant of DrawOwnerItem. It adds a right-aligned marker and a size line, and
		/// uses a three-line layout for Error rows.
		/// </summary>
		protected void DrawPlaylistItem(Object a, ItemPaintEventArgs e)
		{
			Brush obtTxtBrush;

			Rectangle obtEntry=e.Bounds;
			obtEntry.X+=ItemPadding;

			if(e.State == ItemState.Selected)
			{ 
				e.FillBackground();
				obtTxtBrush=new System.Drawing.SolidBrush(System.Drawing.SystemColors.HighlightText);
			}
			else if (e.State == ItemState.Delete)
			{
				e.FillWithColor(System.Drawing.Color.Red);
				obtTxtBrush=new System.Drawing.SolidBrush(System.Drawing.SystemColors.HighlightText);
			}
			else if (e.State == ItemState.Modified)
			{
				e.FillWithColor(System.Drawing.Color.Yellow);
				obtTxtBrush=new System.Drawing.SolidBrush(ForeColor);
			}
			else if (e.State == ItemState.Error)
			{
				e.FillWithColor(System.Drawing.Color.Orange);
				obtTxtBrush=new System.Drawing.SolidBrush(ForeColor);
			}
			else  
			{	
				e.FillWithColor(System.Drawing.Color.Lime);
				obtTxtBrush=new System.Drawing.SolidBrush(ForeColor);
			}
			
			PlaylistEntry obtVideoFolder=(PlaylistEntry) base.rh[e.Index];

			if(obtVideoFolder.ImageIndex>-1)
			{
				Image obtImage=icons.Images[obtVideoFolder.ImageIndex];
				Image toBitmap = selectionMarker;

				if(obtImage!=null)	
				{	
					this.imageAttributes.Dispose();
					this.imageAttributes=new System.Drawing.Imaging.ImageAttributes();
					
					Rectangle destRect=new Rectangle((int)0+2,obtEntry.Y+1,obtImage.Width,obtImage.Height);

					// The marker is drawn only for the row whose index equals base.rj,
					// right-aligned against obtEntry's width.
					if(base.rj == e.Index)
					{
						this.imageAttributes.SetColorKey(GetPixelColor(toBitmap),GetPixelColor(toBitmap));
						Rectangle destRect2=new Rectangle(obtEntry.Width-(int)toBitmap.Width,obtEntry.Y,toBitmap.Width,toBitmap.Height);
						e.Graphics.DrawImage(toBitmap,destRect2,0,0,toBitmap.Width,toBitmap.Height,GraphicsUnit.Pixel,this.imageAttributes);
					}


					// The colour key is reset to the icon's own corner pixel, because the marker
					// branch may have keyed on the marker's colour.
					this.imageAttributes.SetColorKey(GetPixelColor(obtImage),GetPixelColor(obtImage));
					e.Graphics.DrawImage(obtImage,destRect,0,0,obtImage.Width,obtImage.Height,GraphicsUnit.Pixel,this.imageAttributes);
					obtEntry.X+=(int)(obtImage.Width+2);
				}//if
			}

			if (e.State == ItemState.Error)
			{
				e.Graphics.DrawString(obtVideoFolder.Name,e.Font,obtTxtBrush,obtEntry);
				// Error rows use lines fixed from the bottom (30 px and 16 px up), so the row must
				// be tall enough to fit the name above them.
				Rectangle rect=new Rectangle(obtEntry.X,obtEntry.Bottom-30,obtEntry.Width,obtEntry.Height);
				e.Graphics.DrawString("Playlist Size: "+obtVideoFolder.SizeMb+" (MB)",e.Font,obtTxtBrush,rect);
				Rectangle rect2=new Rectangle(obtEntry.X,obtEntry.Bottom-16,obtEntry.Width,obtEntry.Height);

				SolidBrush obtDescBrush=new SolidBrush(System.Drawing.SystemColors.HighlightText);
				Font obtFont=new Font("Arial",8,FontStyle.Bold);
				e.Graphics.DrawString(obtVideoFolder.InfoText,obtFont,obtDescBrush,rect2);					
				obtFont.Dispose();
				obtDescBrush.Dispose();
			}
			else
			{
				// Other rows get top padding and a two-line layout: name, then the deleted
				// note or the size.
				obtEntry.Y+=ItemPadding;
				e.Graphics.DrawString(obtVideoFolder.Name,e.Font,obtTxtBrush,obtEntry);
				Rectangle rect=new Rectangle(obtEntry.X,obtEntry.Y+(obtEntry.Height/2),obtEntry.Width,obtEntry.Height);
				if(e.State == ItemState.Delete)
					e.Graphics.DrawString("Deleted on Next Sync. ",e.Font,obtTxtBrush,rect);
				else
					e.Graphics.DrawString("Playlist Size: "+obtVideoFolder.SizeMb+" (MB)",e.Font,obtTxtBrush,rect);
			}
				
			using (Pen obtLinePen=new Pen(Color.Navy))
				e.Graphics.DrawLine(obtLinePen,0,e.Bounds.Bottom,e.Bounds.Width,e.Bounds.Bottom);
			obtTxtBrush.Dispose();

			base.dd(a,e);
		}//EntryPainted
		
		/// <summary>
		/// Returns the colour of pixel (0,0), used as the transparency key. It copies the image
		/// into a new Bitmap on every call and releases the copy.
		/// </summary>
		private Color GetPixelColor(Image myImg)
		{
			Bitmap b=new Bitmap(myImg);
			System.Drawing.Color color1=b.GetPixel(0,0);
			b.Dispose();
			return color1;

		}

		#endregion Event Handler
		
	}//eoclass PlaylistView
}//eonamespace Dialogs
