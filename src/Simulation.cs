using System.Drawing;
using System.Collections;
using System.Text;

namespace Viewer
{
	/// <summary>
	/// Represents a single cycle of the simulation.
	/// </summary>
	public class Simulation
	{
		#region Construction

		/// <summary>
		/// Default constructor of Simulation.
		/// </summary>
		public Simulation()
		{
		}

		#endregion

		/// <summary>
		/// The playing field is drawn centred on renderOffset, so field coordinates are measured
		/// from the centre of the field. Robots and munitions are drawn after it so they appear on
		/// top.
		/// </summary>
		public void Render(Graphics g, Point renderOffset, double renderScale)
		{
			// Render playing field
			Point[] playingFieldPoints = new Point[4];
			playingFieldPoints[0]		  = renderOffset;
			// Each corner is half the scaled width or height away from the centre. Starting at
			// corner 0, the points go round the rectangle in order.
			playingFieldPoints[0].X      -= (int)(renderScale * m_playingFieldWidth / 2);
			playingFieldPoints[0].Y      -= (int)(renderScale * m_playingFieldHeight / 2);
			playingFieldPoints[1]         = renderOffset;
			playingFieldPoints[1].X      += (int)(renderScale * m_playingFieldWidth / 2);
			playingFieldPoints[1].Y      -= (int)(renderScale * m_playingFieldHeight / 2);
			playingFieldPoints[2]         = renderOffset;
			playingFieldPoints[2].X      += (int)(renderScale * m_playingFieldWidth / 2);
			playingFieldPoints[2].Y      += (int)(renderScale * m_playingFieldHeight / 2);
			playingFieldPoints[3]         = renderOffset;
			playingFieldPoints[3].X      -= (int)(renderScale * m_playingFieldWidth / 2);
			playingFieldPoints[3].Y      += (int)(renderScale * m_playingFieldHeight / 2);
			// The border is 5 pixels wide, so it straddles the field edge.
			using (Pen borderPen = new Pen(Brushes.DarkBlue, 5.0f))
				g.DrawPolygon(borderPen, playingFieldPoints);

			// Render robots
			foreach (Robot robot in m_robots)
				robot.Render(g, renderOffset, renderScale);

			// Render munitions
			foreach (Munition munition in m_munitions)
				munition.Render(g, renderOffset, renderScale);
		}

		/// <summary>
		/// Adds a robot to the simulation.
		/// </summary>
		/// <param name="robot">Robot to add</param>
		public void AddRobot(Robot robot)
		{
			m_robots.Add(robot);
		}

		/// <summary>
		/// Gets robot with specified ID.
		/// </summary>
		/// <param name="ID">The ID of the robot</param>
		/// <returns>Robot object</returns>
		public Robot GetRobotByID(int ID)
		{
			foreach (Robot robot in m_robots)
			{
				if (robot.ID == ID)
					return robot;
			}
			return null;
		}

		/// <summary>
		/// Gives the IDs joined by commas, for example "3,7,12". With no robots the result is an
		/// empty string.
		/// </summary>
		public string GetRobotIDsString()
		{
			// Put all robots in a single string
			StringBuilder sb = new StringBuilder();
			foreach (Robot robot in m_robots)
			{
				sb.Append(robot.ID);
				sb.Append(",");
			}
			// Removes the trailing comma left after the last ID.
			if (sb.Length > 0)
				sb.Remove(sb.Length-1, 1);
			return sb.ToString();
		}

		/// <summary>
		/// Adds a munition to the simulation.
		/// </summary>
		/// <param name="munition">Munition to add</param>
		public void AddMunition(Munition munition)
		{
			m_munitions.Add(munition);
		}

		#region Properties

		public double PlayingFieldWidth
		{
			get{ return m_playingFieldWidth; }
			set{ m_playingFieldWidth = value; }
		}

		public double PlayingFieldHeight
		{
			get{ return m_playingFieldHeight; }
			set{ m_playingFieldHeight = value; }
		}

		/// <summary>
		/// The setter replaces the list itself, so later AddRobot calls go into the list that was
		/// assigned.
		/// </summary>
		public ArrayList Robots
		{
			get{ return m_robots; }
			set{ m_robots = value; }
		}

		#endregion

		#region Member data
		/// <summary>
		/// The width and height stay zero until set, so an unset field is drawn as a single point.
		/// </summary>
		private double			m_playingFieldWidth = 0.0;
		private double			m_playingFieldHeight = 0.0;
		private ArrayList		m_robots = new ArrayList();
		private ArrayList		m_munitions = new ArrayList();
		#endregion
	}
}
