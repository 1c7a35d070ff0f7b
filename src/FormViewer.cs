using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

namespace Viewer
{
	/// <summary>
	/// Main window: polls the server and shows the playing field, the explosions, the server's
	/// messages and each robot's figures.
	/// </summary>
	public class FormViewer : System.Windows.Forms.Form
	{
		#region Construction/destruction

		/// <summary>
		/// Default constructor of FormViewer.
		/// </summary>
		/// <param name="client">Client already connected to the server</param>
		public FormViewer(ViewerClient client)
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();

			// Record parameters
			m_client = client;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// Gets the state, the messages and the explosions from the server and shows them. When
		/// the server can't be reached, polling stops and the reason joins the messages.
		/// </summary>
		public void Poll()
		{
			try
			{
				m_simulation = m_client.GetSimulationState();
				StringCollection messages = m_client.GetQueuedMessages();
				ArrayList explosions = m_client.GetQueuedExplosions();

				foreach (string message in messages)
					AddMessage(message);
				foreach (ViewerClient.ExplosionData explosion in explosions)
					m_explosions.Enqueue(new KeyValuePair<DateTime, ViewerClient.ExplosionData>(DateTime.Now, explosion));
				while (m_explosions.Count > 0 && DateTime.Now - m_explosions.Peek().Key > EXPLOSION_LIFETIME)
					m_explosions.Dequeue();
				UpdateRobotList();
			}
			catch (Exception ex)
			{
				m_timer.Stop();
				AddMessage("Polling stopped: " + ex.Message);
			}
			m_display.Invalidate();
		}

		/// <summary>
		/// Draws the playing field centred in the area and scaled to fit it, then the explosions. An
		/// area with no room inside the margin shows only the background.
		/// </summary>
		/// <param name="g">Graphics to draw on</param>
		/// <param name="size">Size of the area</param>
		public void RenderDisplay(Graphics g, Size size)
		{
			g.Clear(m_display.BackColor);
			if (m_simulation == null)
				return;

			Point renderOffset = new Point(size.Width/2, size.Height/2);
			double renderScale = Math.Min((size.Width - 2*RENDER_MARGIN) / m_simulation.PlayingFieldWidth, (size.Height - 2*RENDER_MARGIN) / m_simulation.PlayingFieldHeight);
			if (renderScale <= 0)
				return;
			m_simulation.Render(g, renderOffset, renderScale);

			foreach (KeyValuePair<DateTime, ViewerClient.ExplosionData> shown in m_explosions)
			{
				ViewerClient.ExplosionData explosion = shown.Value;
				double radius = explosion.m_type == (int)ViewerClient.ExplosionType_e.eRobotDestruction ? ROBOT_DESTRUCTION_RADIUS : MUNITION_DETONATION_RADIUS;
				float renderRadius = (float)(radius * renderScale);
				float renderPositionX = (float)(renderOffset.X + explosion.m_positionX * renderScale);
				float renderPositionY = (float)(renderOffset.Y + explosion.m_positionY * renderScale);
				g.FillEllipse(Brushes.Orange, renderPositionX - renderRadius, renderPositionY - renderRadius, 2*renderRadius, 2*renderRadius);
			}
		}

		/// <summary>
		/// Builds the rows again when the set of robots has changed, then updates each row.
		/// </summary>
		private void UpdateRobotList()
		{
			string robotIDs = m_simulation.GetRobotIDsString();
			if (robotIDs != m_robotIDs)
			{
				m_robotIDs = robotIDs;
				m_listViewRobots.Items.Clear();
				foreach (Robot robot in m_simulation.Robots)
				{
					ListViewItem item = new ListViewItem(new string[5]);
					item.Tag = robot.ID;
					m_listViewRobots.Items.Add(item);
				}
			}

			foreach (ListViewItem item in m_listViewRobots.Items)
			{
				Robot robot = m_simulation.GetRobotByID((int)item.Tag);
				item.SubItems[0].Text = robot.Name;
				item.SubItems[1].Text = robot.Owner;
				item.SubItems[2].Text = ((int)robot.Health).ToString();
				item.SubItems[3].Text = (int)robot.Energy + " / " + (int)robot.BatteryCapacity;
				item.SubItems[4].Text = robot.NumKills.ToString();
			}
		}

		/// <summary>
		/// Appends a message and keeps the newest in view.
		/// </summary>
		private void AddMessage(string message)
		{
			m_listBoxMessages.Items.Add(message);
			m_listBoxMessages.TopIndex = m_listBoxMessages.Items.Count - 1;
		}

		#region Event handlers

		private void m_timer_Tick(object sender, EventArgs e)
		{
			Poll();
		}

		private void m_display_Paint(object sender, PaintEventArgs e)
		{
			RenderDisplay(e.Graphics, m_display.ClientSize);
		}

		private void FormViewer_Closed(object sender, EventArgs e)
		{
			m_timer.Stop();
			m_client.Disconnect();
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.m_display = new Viewer.UserControlDisplay();
			this.m_listViewRobots = new System.Windows.Forms.ListView();
			this.m_columnName = new System.Windows.Forms.ColumnHeader();
			this.m_columnOwner = new System.Windows.Forms.ColumnHeader();
			this.m_columnHealth = new System.Windows.Forms.ColumnHeader();
			this.m_columnEnergy = new System.Windows.Forms.ColumnHeader();
			this.m_columnKills = new System.Windows.Forms.ColumnHeader();
			this.m_listBoxMessages = new System.Windows.Forms.ListBox();
			this.m_timer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// m_display
			// 
			this.m_display.BackColor = System.Drawing.Color.White;
			this.m_display.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_display.Name = "m_display";
			this.m_display.Paint += new System.Windows.Forms.PaintEventHandler(this.m_display_Paint);
			// 
			// m_listViewRobots
			// 
			this.m_listViewRobots.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.m_columnName,
				this.m_columnOwner,
				this.m_columnHealth,
				this.m_columnEnergy,
				this.m_columnKills});
			this.m_listViewRobots.Dock = System.Windows.Forms.DockStyle.Right;
			this.m_listViewRobots.Name = "m_listViewRobots";
			this.m_listViewRobots.Size = new System.Drawing.Size(340, 400);
			this.m_listViewRobots.View = System.Windows.Forms.View.Details;
			// 
			// m_columnName
			// 
			this.m_columnName.Text = "Name";
			this.m_columnName.Width = 75;
			// 
			// m_columnOwner
			// 
			this.m_columnOwner.Text = "Owner";
			this.m_columnOwner.Width = 65;
			// 
			// m_columnHealth
			// 
			this.m_columnHealth.Text = "Health";
			this.m_columnHealth.Width = 50;
			// 
			// m_columnEnergy
			// 
			this.m_columnEnergy.Text = "Energy / battery";
			this.m_columnEnergy.Width = 100;
			// 
			// m_columnKills
			// 
			this.m_columnKills.Text = "Kills";
			this.m_columnKills.Width = 40;
			// 
			// m_listBoxMessages
			// 
			this.m_listBoxMessages.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.m_listBoxMessages.Name = "m_listBoxMessages";
			this.m_listBoxMessages.Size = new System.Drawing.Size(900, 120);
			// 
			// m_timer
			// 
			this.m_timer.Enabled = true;
			this.m_timer.Interval = 100;
			this.m_timer.Tick += new System.EventHandler(this.m_timer_Tick);
			// 
			// FormViewer
			// 
			this.ClientSize = new System.Drawing.Size(900, 620);
			this.Controls.Add(this.m_display);
			this.Controls.Add(this.m_listViewRobots);
			this.Controls.Add(this.m_listBoxMessages);
			this.Name = "FormViewer";
			this.Text = "Viewer";
			this.Closed += new System.EventHandler(this.FormViewer_Closed);
			this.ResumeLayout(false);
		}
		#endregion

		#region Member data
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private Viewer.UserControlDisplay				m_display;
		private System.Windows.Forms.ListView			m_listViewRobots;
		private System.Windows.Forms.ColumnHeader		m_columnName;
		private System.Windows.Forms.ColumnHeader		m_columnOwner;
		private System.Windows.Forms.ColumnHeader		m_columnHealth;
		private System.Windows.Forms.ColumnHeader		m_columnEnergy;
		private System.Windows.Forms.ColumnHeader		m_columnKills;
		private System.Windows.Forms.ListBox			m_listBoxMessages;
		private System.Windows.Forms.Timer				m_timer;

		private ViewerClient		m_client;
		/// <summary>
		/// Latest state from the server; null until the first one arrives.
		/// </summary>
		private Simulation			m_simulation = null;
		/// <summary>
		/// IDs of the robots the list's rows were built for.
		/// </summary>
		private string				m_robotIDs = null;
		/// <summary>
		/// Explosions on screen, oldest first, with the time each arrived.
		/// </summary>
		private Queue<KeyValuePair<DateTime, ViewerClient.ExplosionData>> m_explosions = new Queue<KeyValuePair<DateTime, ViewerClient.ExplosionData>>();
		#endregion

		#region Member constants
		/// <summary>
		/// Space in pixels kept around the playing field.
		/// </summary>
		private const double RENDER_MARGIN = 10.0;
		/// <summary>
		/// Explosion radii in field units, multiplied by the render scale when drawn.
		/// </summary>
		private const double MUNITION_DETONATION_RADIUS = 0.5;
		private const double ROBOT_DESTRUCTION_RADIUS = 1.5;
		private static readonly TimeSpan EXPLOSION_LIFETIME = TimeSpan.FromSeconds(1.0);
		#endregion
	}
}
