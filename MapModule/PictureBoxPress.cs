using System.Windows.Forms;
using System.Drawing;

namespace de.lorvetor.belvatra.modules.map
{
	public class PictureBoxPress : System.Windows.Forms.PictureBox
	{
		
		/// <summary>
		/// Both should be set before SetPressed is called. Otherwise the box shows no image.
		/// </summary>
		public Image ImagePressed;
		public Image ImageReleased;
		
		public PictureBoxPress()
		{
		}
		
		/// <summary>
		/// Sets a new picture-box image by changing the pressed flag.
		/// </summary>
		/// <param name="pressed"></param>
		public void SetPressed(bool pressed)
		{
			// Assigning a null image clears the picture box.
			if (pressed)
			{
				 Image=ImagePressed;
			}
			else
			{
				Image=ImageReleased;
			}
		}
	}
}
