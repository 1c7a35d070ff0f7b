/*
 * Holds one robot's state as passed to the constructor and draws it with GDI+. Render turns field
 * coordinates into pixels by multiplying by renderScale and adding renderOffset, then draws, in
 * order, a rotated rectangular body, a name-and-health label, a sensor pie and a turret line, so
 * each later shape is drawn over the earlier ones. Fields are set only in the constructor. The
 * properties expose some of them read-only, while position, orientation, sensor values and colour
 * are used only by Render.
 */
using System;
using System.Drawing;

namespace Viewer
{
	/// <summary>
	/// Represents a single robot.
	/// </summary>
	public class Robot
	{
		#region Construction

		/// <summary>
		/// Default constructor of Robot.
		/// </summary>
		/// <param name="positionX">X-coordinate of robot's position</param>
		/// <param name="positionY">Y-coordinate of robot's position</param>
		/// <param name="orientation">Robot orientation</param>
		/// <param name="sensorOrientation">Orientation of sensor relative to robot orientation</param>
		/// <param name="sensorRange">Range of sensor</param>
		/// <param name="sensorBeamWidth">Number of degrees either side of sensor orientation that it can see</param>
		public Robot(int ID,
					 string name,
					 string owner,
					 Color colour,
					 double health,
					 double positionX,
					 double positionY,
					 double orientation,
					 double sensorOrientation,
					 double sensorRange,
					 double sensorBeamWidth,
					 double energy,
					 double batteryCapacity,
					 double turretOrientation,
					 int numKills)
		{
			// Record parameters
			m_ID				= ID;
			// Values are stored without range checks; a null name still renders, because string
			// concatenation treats null as empty.
			m_name				= name;
			m_owner				= owner;
			m_colour			= colour;
			m_health			= health;
			m_positionX			= positionX;
			m_positionY			= positionY;
			m_orientation		= orientation;
			m_sensorOrientation	= sensorOrientation;
			m_sensorRange		= sensorRange;
			m_sensorBeamWidth	= sensorBeamWidth;
			m_energy			= energy;
			m_batteryCapacity	= batteryCapacity;
			m_turretOrientation	= turretOrientation;
			m_numKills			= numKills;
		}

		#endregion

		/// <summary>
		/// Angles are taken as radians for Math.Cos and Math.Sin; the sensor and turret angles are
		/// added to the body orientation, so they are relative to it.
		/// </summary>
		public void Render(Graphics g, Point renderOffset, double renderScale)
		{
			// Example: offset (100,50), position (2,-1) and scale 10 give pixel (120,40); the int
			// cast truncates toward zero.
			int renderPositionX = (int)(renderOffset.X + m_positionX * renderScale);
			int renderPositionY = (int)(renderOffset.Y + m_positionY * renderScale);

			// Draw robot
			Point[] robotPoints = new Point[4];
			// Each corner is the centre plus the half-length and half-width offsets rotated by
			// orientation; with orientation 0, scale 10 and centre (120,40), the corners come out
			// as (125,43), (115,43), (115,37) and (125,37).
			robotPoints[0].X = (int)(renderPositionX + Math.Cos(m_orientation)*(ROBOT_LENGTH/2)*renderScale - Math.Sin(m_orientation)*(ROBOT_WIDTH/2)*renderScale);
			robotPoints[0].Y = (int)(renderPositionY + Math.Sin(m_orientation)*(ROBOT_LENGTH/2)*renderScale + Math.Cos(m_orientation)*(ROBOT_WIDTH/2)*renderScale);
			robotPoints[1].X = (int)(renderPositionX - Math.Cos(m_orientation)*(ROBOT_LENGTH/2)*renderScale - Math.Sin(m_orientation)*(ROBOT_WIDTH/2)*renderScale);
			robotPoints[1].Y = (int)(renderPositionY - Math.Sin(m_orientation)*(ROBOT_LENGTH/2)*renderScale + Math.Cos(m_orientation)*(ROBOT_WIDTH/2)*renderScale);
			robotPoints[2].X = (int)(renderPositionX - Math.Cos(m_orientation)*(ROBOT_LENGTH/2)*renderScale + Math.Sin(m_orientation)*(ROBOT_WIDTH/2)*renderScale);
			robotPoints[2].Y = (int)(renderPositionY - Math.Sin(m_orientation)*(ROBOT_LENGTH/2)*renderScale - Math.Cos(m_orientation)*(ROBOT_WIDTH/2)*renderScale);
			robotPoints[3].X = (int)(renderPositionX + Math.Cos(m_orientation)*(ROBOT_LENGTH/2)*renderScale + Math.Sin(m_orientation)*(ROBOT_WIDTH/2)*renderScale);
			robotPoints[3].Y = (int)(renderPositionY + Math.Sin(m_orientation)*(ROBOT_LENGTH/2)*renderScale - Math.Cos(m_orientation)*(ROBOT_WIDTH/2)*renderScale);
			// The pen wraps a GDI+ resource, so the using block disposes it after the body is
			// drawn.
			using (Pen pen = new Pen(m_colour))
				g.DrawPolygon(pen, robotPoints);

			// Draw robot's name and health
			using (Font font = new Font("Verdana", Math.Max(1, (int)(renderScale/2.5))))
			using (SolidBrush brush = new SolidBrush(m_colour))
				g.DrawString(m_name + " (" + (int)m_health + ")", font, brush, (float)(renderPositionX + renderScale), (float)(renderPositionY - renderScale/2.5));

			// Draw robot's sensor
			g.DrawPie(Pens.LightBlue, (float)(renderPositionX-renderScale*m_sensorRange), (float)(renderPositionY-renderScale*m_sensorRange), (float)(2*renderScale*m_sensorRange), (float)(2*renderScale*m_sensorRange), (float)((m_orientation+m_sensorOrientation-m_sensorBeamWidth/2)*180/Math.PI), (float)(m_sensorBeamWidth*180/Math.PI));

			// Draw robot's turret
			using (Pen turretPen = new Pen(Brushes.Crimson, 2.0f))
				g.DrawLine(turretPen, renderPositionX, renderPositionY, (int)(renderPositionX + Math.Cos(m_orientation + m_turretOrientation) * TURRET_LENGTH * renderScale), (int)(renderPositionY + Math.Sin(m_orientation + m_turretOrientation) * TURRET_LENGTH * renderScale));
		}

		#region Properties

		/// <summary>
		/// All properties are get-only, so a Robot cannot be changed after construction.
		/// </summary>
		public int ID
		{
			get { return m_ID; }
		}

		public string Name
		{
			get { return m_name; }
		}

		public string Owner
		{
			get { return m_owner; }
		}

		public double Health
		{
			get { return m_health; }
		}

		public double Energy
		{
			get { return m_energy; }
		}

		public double BatteryCapacity
		{
			get { return m_batteryCapacity; }
		}

		public double TurretOrientation
		{
			get { return m_turretOrientation; }
		}

		public int NumKills
		{
			get { return m_numKills; }
		}

		#endregion

		#region Member data
		private int		m_ID;
		private string	m_name;
		private string	m_owner;
		private Color	m_colour;
		private double	m_health;
		private double	m_positionX;
		private double	m_positionY;
		/// <summary>
		/// In radians. The sensor pie converts its start and sweep angles to degrees, because
		/// DrawPie expects degrees.
		/// </summary>
		private double	m_orientation;
		private double	m_sensorOrientation;
		private double	m_sensorRange;
		private double	m_sensorBeamWidth;
		private double	m_energy;
		private double	m_batteryCapacity;
		private double	m_turretOrientation;
		private int		m_numKills;
		#endregion

		#region Member constants
		/// <summary>
		/// These sizes are in field units and are multiplied by renderScale in Render;
		/// TURRET_LENGTH sets how far the turret line reaches from the centre.
		/// </summary>
		private static double ROBOT_WIDTH = 0.6;
		private static double ROBOT_LENGTH = 1.0;
		private static double TURRET_LENGTH = 1.0;
		#endregion
	}
}
