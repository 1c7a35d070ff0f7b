using System.Drawing;

namespace Viewer
{
	/// <summary>
	/// Represents a bullet.
	/// </summary>
	public class Munition
	{
		#region Construction

		/// <summary>
		/// Default constructor of Munition.
		/// </summary>
		/// <param name="positionX">X-position of munition on the playing field</param>
		/// <param name="positionY">Y-position of munition on the playing field</param>
		public Munition(double positionX, double positionY)
		{
			// Record parameters
			m_positionX = positionX;
			m_positionY = positionY;
		}

		#endregion

		/// <summary>
		/// Draws the bullet as a small red cross, 3 pixels wide and tall, centred on its scaled
		/// position. The same offset and scale as the robots keep bullets aligned with them.
		/// </summary>
		public void Render(Graphics g, Point renderOffset, double renderScale)
		{
			int renderPositionX = (int)(renderOffset.X + m_positionX * renderScale);
			int renderPositionY = (int)(renderOffset.Y + m_positionY * renderScale);

			// Horizontal and vertical strokes of the cross, one pixel either side of the centre.
			g.DrawLine(Pens.Red, renderPositionX-1, renderPositionY, renderPositionX+1, renderPositionY);
			g.DrawLine(Pens.Red, renderPositionX, renderPositionY-1, renderPositionX, renderPositionY+1);
		}

		#region Member data
		private double m_positionX;
		private double m_positionY;
		#endregion
	}
}
