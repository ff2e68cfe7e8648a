/*
 * Holds the data for one playlist row, which PlaylistView reads to draw it: name, icon index, size
 * in MB, info text and a state flag that picks the row colour. InputPath builds a file path from
 * Name each time it is read.
 */
using System;
using System.Windows.Forms;

namespace Dialogs
{
	/// <summary>
	/// Item for PlaylistView
	/// </summary>
	public class PlaylistEntry
	{
		#region Variable
        private TreeNode treeNode;
		/// <summary>
		/// New entries start as Modified, which PlaylistView paints yellow until the flag is
		/// changed.
		/// </summary>
		private ItemState flags=ItemState.Modified;
		private string name="";
		/// <summary>
		/// -1 means no icon, because PlaylistView draws an icon only when the index is above -1.
		/// </summary>
		private int imageIndex=-1;
		private double length=0;
		private double sizeMb=0;
		private string description="" ;
		/// <summary>
		/// Drawn beneath the name on Error rows until replaced.
		/// </summary>
		private string infoText="Press info button.";
		private string tag="";
		#endregion Variable

		#region Property
		public ItemState Flags
		{
			get{
				return this.flags;
			}
			set{
				this.flags=value;		
			}
		}//Flags
		public TreeNode TreeNode
		{
			get{
				return this.treeNode;
			}
			set{
				this.treeNode=value;		
			}
		}//TreeNode
		public string Name
		{
			get{
				return this.name;
			}
			set{
				this.name=value;
			}
		}	//Name
		public int ImageIndex
		{
			get{
				return this.imageIndex;
			}
			set{
				this.imageIndex=value;
			}
		}	//ImageIndex
		public double Length
		{
			get{
				return this.length;
			}
			set{
				this.length=value;
			}
		}	//Length
		public double SizeMb
		{
			get{
				return this.sizeMb;
			}
			set{
				this.sizeMb=value;
			}
		}	//SizeMb
		public string InputPath
		{
			get{
				// For name "clip" this resolves "\In\clip.xml", the same file
				// PlaylistFiles.DeleteFiles removes.
				return Logger.ResolveAppPath("\\In\\"+this.name+".xml");
			}
		}	//InputPath

		public string Description
		{
			get{
				return this.description;
			}
			set{
				this.description=value;
			}
		}	//Description

		public string InfoText
		{
			get{
				return this.infoText;
			}
			set{
				this.infoText=value;
			}
		}	//InfoText

		public string Tag
		{
			get{
				return this.tag;
			}
			set{
				this.tag=value;
			}
		}	//Tag
		#endregion Property

		public PlaylistEntry()
		{
		}//constructor

	}//ends PlaylistEntry
}//ends Dialogs
