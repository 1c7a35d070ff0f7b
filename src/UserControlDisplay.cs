using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Viewer
{
	/// <summary>
	/// Summary description for UserControlDisplay.
	/// </summary>
	public class UserControlDisplay : System.Windows.Forms.UserControl
	{
		#region Construction/destruction

		public UserControlDisplay()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is only disposed on explicit disposal, not from the finalizer
			// path.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// Overridden to stop background flicker
		/// </summary>
		/// <param name="pevent">Paint-event arguments</param>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{

		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// UserControlDisplay
			// 
			this.Name = "UserControlDisplay";
			this.Size = new System.Drawing.Size(312, 288);
		}
		#endregion

		#region Member data
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion
	}
}
