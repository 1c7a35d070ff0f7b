/*
 * Renders FormViewer into bitmaps and reads its robot and message lists after Poll calls, against
 * a StandIn server serving SCENARIO.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Viewer.Tests
{
	public class FormViewerTests
	{
		[Fact]
		public void FieldIsCentredAndFittedWithMunitionsAndExplosionsByType()
		{
			FormViewer form = new FormViewer(new StandIn(ViewerClientTests.SCENARIO).ConnectViewer());
			Bitmap bitmap = new Bitmap(220, 160);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(Color.Black);
				form.RenderDisplay(g, bitmap.Size);
				// With no state yet, only the white background is drawn.
				Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(110, 80).ToArgb());

				// A small window: scale 2, then no room inside the margin
				form.Poll();
				// A 60 x 40 area gives scale min(40/20, 20/10) = 2; a 60 x 20 area gives 0, so
				// only the clear happens.
				form.RenderDisplay(g, new Size(60, 40));
				form.RenderDisplay(g, new Size(60, 20));

				// 20 x 10 field in 200 x 140 pixels inside the margin: scale 10, centre (110, 80)
				form.RenderDisplay(g, bitmap.Size);
			}
			// Scale min(200/20, 140/10) = 10 puts the left edge at 110 - 100 = 10, the top at 80 -
			// 50 = 30, and the munition at (-6, 3) at (50, 110).
			Assert.True(ViewerClientTests.Near(bitmap, 10, 80, Color.DarkBlue), "left border");
			Assert.True(ViewerClientTests.Near(bitmap, 110, 30, Color.DarkBlue), "top border");
			Assert.True(ViewerClientTests.Near(bitmap, 50, 110, Color.Red), "munition");
			// The munition detonation at (0, -3) has a radius of 5 pixels about (110, 50), so a
			// point 8 pixels right is outside it; the robot destruction about (50, 55) has a
			// radius of 15, so a point 8 pixels right is inside.
			Assert.Equal(Color.Orange.ToArgb(), bitmap.GetPixel(110, 50).ToArgb());
			Assert.NotEqual(Color.Orange.ToArgb(), bitmap.GetPixel(118, 50).ToArgb());
			Assert.Equal(Color.Orange.ToArgb(), bitmap.GetPixel(58, 55).ToArgb());
		}

		[Fact]
		public void RobotListFollowsTheRobots()
		{
			StandIn standIn = new StandIn(ViewerClientTests.SCENARIO);
			FormViewer form = new FormViewer(standIn.ConnectViewer());
			ListView robots = form.Controls.OfType<ListView>().Single();

			form.Poll();
			// Health 90.5 and energy 12.5 are truncated.
			Assert.Equal(new[] { "Alpha|alice|90|80 / 100|3", "Bravo|bob|40|12 / 50|1" }, Rows(robots));

			// Removing Alpha changes the IDs, so the rows are rebuilt; the next edit keeps the
			// same IDs and the same row.
			standIn.Edit("field 20 10\nrobot 9 Bravo bob 0000FF 35 4 2 0 0 3 0.4 10 50 0 2\n");
			form.Poll();
			Assert.Equal(new[] { "Bravo|bob|35|10 / 50|2" }, Rows(robots));

			standIn.Edit("field 20 10\nrobot 9 Bravo bob 0000FF 20 4 2 0 0 3 0.4 5 50 0 4\n");
			form.Poll();
			Assert.Equal(new[] { "Bravo|bob|20|5 / 50|4" }, Rows(robots));
		}

		[Fact]
		public void MessagesAppearInOrderAndAFailedPollIsReported()
		{
			ViewerClient client = new StandIn(ViewerClientTests.SCENARIO).ConnectViewer();
			FormViewer form = new FormViewer(client);
			ListBox messages = form.Controls.OfType<ListBox>().Single();

			form.Poll();
			// The server empties its queue once it has sent it, so the second Poll adds nothing.
			form.Poll();
			Assert.Equal(new[] { "Battle started", "Alpha hit Bravo" }, messages.Items.Cast<string>());

			client.Disconnect();
			// The failed request stops polling and appends its reason as a third item.
			form.Poll();
			Assert.Equal(3, messages.Items.Count);
			Assert.StartsWith("Polling stopped: ", (string)messages.Items[2]);
		}

		private static string[] Rows(ListView listView)
		{
			return listView.Items.Cast<ListViewItem>().Select(item => string.Join("|", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(subItem => subItem.Text))).ToArray();
		}
	}
}
