/*
 * Plots up to four point series inside a picture box, with two background grids, min/max Y labels
 * on the right and optional X-scale labels along the bottom. Callers add points through the Add
 * methods, possibly from worker threads; each series list is locked while it is changed, and
 * RefreshDiagram marshals the repaint to the UI thread. pb_Diagram_Paint sorts each series, works
 * out the Y range and the X window, maps points to pixels and stores those pixel positions on the
 * points. The mouse handlers read the stored positions to pick the point shown in the info label.
 * Properties and context-menu items mirror each other, and every setter triggers a repaint.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace QUARAREN.GUI
{
	public partial class DiagramViewer : UserControl
	{
		#region Member variables
		/// <summary>
		/// Chooses how Paint draws each series: a polyline, dots, vertical bars rising from the
		/// bottom edge, or an area filled down to the bottom edge.
		/// </summary>
		public enum DiagramStyleType
		{
			Line,
			Point,
			Bar,
			Filled
		};

		DiagramStyleType diagramStyle = DiagramStyleType.Line;
		int diagramThickness = 1;
		Color diagramColor1 = Color.Red;
		Color diagramColor2 = Color.Blue;
		Color diagramBackColor = Color.White;

		bool posPoint_Enabled = true;
		Color posPoint_Color = Color.Black;

		bool backGrid1_Enabled = true;
		Color backGrid1_Color = Color.LightGray;
		int backGrid1_Thickness = 1;		

		//Rasterunterteilung
		int backGrid1_Raster_X = 20;
		int backGrid1_Raster_Y = 10;

		/// <summary>
		/// Grid 2 is the coarse grid. Its column count also sets how many X-scale labels
		/// UpdateXScale creates (columns + 1).
		/// </summary>
		bool backGrid2_Enabled = true;
		Color backGrid2_Color = Color.LightGray;
		int backGrid2_Thickness = 2;

		//Rasterunterteilung
		int backGrid2_Raster_X = 4;
		int backGrid2_Raster_Y = 2;

		bool show_XScale = true;

		//General properties
		bool antiAliasing = false;

		/// <summary>
		/// When true, Paint leaves currMinX/currMaxX alone so AddNextValue can slide the window.
		/// When false, Paint fits the window to the first and last sorted X of each series, unless
		/// fixed limits override that.
		/// </summary>
		bool x_autoscroll = true;

		/// <summary>
		/// The stored X and Y limits take effect only while the matching *_Auto flag is false. The
		/// setters keep each Min strictly below its Max.
		/// </summary>
		bool scaleX_Min_Auto = true;
		float scaleX_Min = 0;

		bool scaleX_Max_Auto = true;
		float scaleX_Max = 100;

		bool scaleY_Min_Auto = true;
		float scaleY_Min = 0;

		bool scaleY_Max_Auto = true;
		float scaleY_Max = 50;

		/// <summary>
		/// One list per series, indexed 0..3. Each list is also the lock object shared by the Add
		/// methods, ClearPoints and Paint.
		/// </summary>
		readonly List<DiagramPoint>[] dPointLists = new List<DiagramPoint>[MAX_DIAGRAM_COUNT];
		readonly List<Label> xScaleLabels = new List<Label>();
		/// <summary>
		/// The X range that is actually mapped onto the picture box width. It can differ from
		/// ScaleX_Min/ScaleX_Max once AddNextValue has slid it or Paint has fitted it to the data.
		/// </summary>
		float currMinX = 0;
		float currMaxX = 0;
		/// <summary>
		/// A PointOnDiagram of (0,0) means no point is selected. Paint skips the marker in that
		/// case, and MouseLeave resets to it.
		/// </summary>
		DiagramPoint posInfoPoint = new DiagramPoint(new PointF(0, 0));
		/// <summary>
		/// The Show_XScale value at the last label rebuild. Paint compares against it to notice
		/// when the X scale is toggled.
		/// </summary>
		bool lastXSCVis = false;

		/// <summary>
		/// Running X counters for AddNextValue, one each for series 0 and 1. Each call consumes the
		/// next integer.
		/// </summary>
		int xIndex0 = 0;
		int xIndex1 = 0;

		const int MAX_DIAGRAM_COUNT = 4;

		#endregion


		#region Kontruktoren
		/// <summary>
		/// Syncs the menu checkmarks and text boxes with the field defaults. It then sets the X
		/// window from the fixed limits and creates the series lists.
		/// </summary>
		public DiagramViewer()
		{
			InitializeComponent();

			//ToolStripMenu Checks setzen ...
			lineToolStripMenuItem.Checked = true;

			// Assigning a text box's Text raises its TextChanged handler, so these values go back
			// through the property setters and their range checks.
			autoMaxYMenuItem.Checked = scaleY_Max_Auto;
			scaleYMaxTextBox.Enabled = !scaleY_Max_Auto;
			scaleYMaxTextBox.Text = scaleY_Max.ToString();
			autoMinYMenuItem.Checked = scaleY_Min_Auto;
			scaleYMinTextBox.Enabled = !scaleY_Min_Auto;
			scaleYMinTextBox.Text = scaleY_Min.ToString();

			autoMaxXMenuItem.Checked = scaleX_Max_Auto;
			scaleXMaxTextBox.Enabled = !scaleX_Max_Auto;
			scaleXMaxTextBox.Text = scaleX_Max.ToString();
			autoMinXMenuItem.Checked = scaleX_Min_Auto;
			scaleXMinTextBox.Enabled = !scaleX_Min_Auto;
			scaleXMinTextBox.Text = scaleX_Min.ToString();

			grid1ToolStripMenuItem.Checked = BackGrid1_Enabled;
			grid2ToolStripMenuItem.Checked = BackGrid2_Enabled;
			infoPointMenuItem.Checked = PosPoint_Enabled;
			showXScaleToolStripMenuItem.Checked = Show_XScale;

			currMaxX = ScaleX_Max;
			currMinX = ScaleX_Min;

			// The lists are created here and never replaced. Every other method indexes them
			// without null checks.
			for (int i = 0; i < dPointLists.Length; ++i)
			{
				dPointLists[i] = new List<DiagramPoint>();
			}
		}
		#endregion


		#region Events

		#region EventProcessor-Methods
		/// <summary>
		/// Lays out a 30-pixel column on the right for the labels and gives the picture box the
		/// rest. When the X scale is shown, 13 pixels at the bottom are kept free for the label
		/// row.
		/// </summary>
		private void DiagramViewer_SizeChanged(object sender, EventArgs e)
		{
			lb_Max.Location = new Point(Size.Width - 30, 0);
			lb_MousePos.Location = new Point(Size.Width - 30, Size.Height / 2 - 12);

			if (Show_XScale)
			{
				lb_Min.Location = new Point(Size.Width - 30, Size.Height - 26);
				pb_Diagram.Size = new Size(Size.Width - 30, Size.Height - 13);
			}
			else
			{
				lb_Min.Location = new Point(Size.Width - 30, Size.Height - 13);
				pb_Diagram.Size = new Size(Size.Width - 30, Size.Height);
			}

			// Label positions depend on pb_Diagram.Width, so they are rebuilt after every resize.
			UpdateXScale();
		}

		/// <summary>
		/// Disposes and rebuilds the X-scale labels from scratch, spacing them evenly across the
		/// picture box at the grid 2 column lines. It also resizes the picture box to match
		/// visibility, because Paint may call this after only Show_XScale has changed.
		/// </summary>
		private void UpdateXScale()
		{
			foreach (Label l in xScaleLabels)
			{
				Controls.Remove(l);
				l.Dispose();
			}
			xScaleLabels.Clear();

			if (Show_XScale)
			{
				pb_Diagram.Size = new Size(Size.Width - 30, Size.Height - 13);

				// Example: BackGrid2_Raster_X = 4 with a window of 0..100 gives five labels, 0,
				// 25, 50, 75 and 100, at x = 0, W/4, W/2, 3W/4 and W.
				for (int i = 0; i <= BackGrid2_Raster_X; ++i)
				{
					Label label = new Label();
					label.Font = lb_Max.Font;
					label.Text = (currMinX + (currMaxX - currMinX) * i/BackGrid2_Raster_X).ToString();
					label.AutoSize = false;
					label.Size = new Size(30, 13);

					Controls.Add(label);
					xScaleLabels.Add(label);

					// This is integer division. With Width 70 and 4 columns, the second label sits
					// at 70*1/4 = 17.
					label.Location = new Point(pb_Diagram.Width * i / BackGrid2_Raster_X, Height - 13);
					
					// The end labels take the window bounds directly, so they match currMinX and
					// currMaxX exactly and not a value rebuilt through float arithmetic.
					if (i == 0)
					{
						label.Text = currMinX.ToString();
					}

					if (i == BackGrid2_Raster_X)
					{
						label.Text = currMaxX.ToString();
					}
				}
			}
			else
			{
				pb_Diagram.Size = new Size(Size.Width - 30, Size.Height);
			}
		}


		/// <summary>
		/// Draws the whole diagram on every repaint. It fills the background, draws both grids,
		/// then maps and draws each series that has at least two points. It updates the min/max
		/// labels and the info marker, and rebuilds the X labels if the X window moved during this
		/// paint.
		/// </summary>
		private void pb_Diagram_Paint(object sender, PaintEventArgs e)
		{
			// Snapshot taken so the end of Paint can tell whether fitting to the data moved the X
			// window.
			float old_currMinX = currMinX;
			float old_currMaxX = currMaxX;

			//Kantenglättung einschalten (iO Performance)
			if (AntiAliasing)
			{
				e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
			}
			else
			{
				e.Graphics.SmoothingMode = SmoothingMode.None;
			}

			//Clear
			e.Graphics.FillRectangle(new SolidBrush(DiagramBackColor), new Rectangle(new Point(0, 0), pb_Diagram.Size));

			#region Backgrid
			//Rasterlinien
			if (BackGrid1_Enabled)
			{
				// Lines are drawn for indices 0..Raster-1, so the right and bottom edges get no
				// line. Example: Width 70, 20 columns, x = 1 gives 70*1/20 = 3.
				for (int x = 0; x < BackGrid1_Raster_X; ++x)
				{
					e.Graphics.DrawLine(new Pen(new SolidBrush(BackGrid1_Color), BackGrid1_Thickness), new Point(pb_Diagram.Width * x / BackGrid1_Raster_X, 0),
																									   new Point(pb_Diagram.Width * x / BackGrid1_Raster_X, pb_Diagram.Height));
				}

				for (int y = 0; y < BackGrid1_Raster_Y; ++y)
				{
					e.Graphics.DrawLine(new Pen(new SolidBrush(BackGrid1_Color), BackGrid1_Thickness), new Point(0, pb_Diagram.Height * y / BackGrid1_Raster_Y),
																									   new Point(pb_Diagram.Width, pb_Diagram.Height * y / BackGrid1_Raster_Y));
				}
			}

			//Rasterlinien
			if (BackGrid2_Enabled)
			{
				for (int x = 0; x < BackGrid2_Raster_X; ++x)
				{
					e.Graphics.DrawLine(new Pen(new SolidBrush(BackGrid2_Color), BackGrid2_Thickness), new Point(pb_Diagram.Width * x / BackGrid2_Raster_X, 0),
																									   new Point(pb_Diagram.Width * x / BackGrid2_Raster_X, pb_Diagram.Height));
				}

				for (int y = 0; y < BackGrid2_Raster_Y; ++y)
				{
					e.Graphics.DrawLine(new Pen(new SolidBrush(BackGrid2_Color), BackGrid2_Thickness), new Point(0, pb_Diagram.Height * y / BackGrid2_Raster_Y),
																									   new Point(pb_Diagram.Width, pb_Diagram.Height * y / BackGrid2_Raster_Y));
				}
			}
			#endregion


			for (int i = 0; i < dPointLists.Length; ++i)
			{
				List<DiagramPoint> dPoints = dPointLists[i];

				Brush brushToUse;
				// Even-indexed series use DiagramColor1 and odd-indexed series use DiagramColor2.
				if (i % 2 == 0)
				{
					brushToUse = new SolidBrush(DiagramColor1);
				}
				else
				{
					brushToUse = new SolidBrush(DiagramColor2);
				}

				// The lock covers the whole if/else-if below, including sorting and drawing. Add
				// calls from other threads wait until this series has been drawn.
				lock (dPoints)
				if (dPoints.Count > 1)
				{
					// Sorts in place, so the stored order changes. MouseMove's neighbour search
					// expects the list in this order.
					dPoints.Sort();
					if (!x_autoscroll)
					{
						currMinX = dPoints[0].Point.X;
						currMaxX = dPoints[dPoints.Count - 1].Point.X;
					}

					//Min und Max Point herausfinden
					float minY = float.MaxValue;
					float maxY = float.MinValue;

						// Scans the data for its Y extent. Fixed Y limits replace these values
						// just below.
						foreach (DiagramPoint dP in dPoints)
					{
						if (dP.Point.Y < minY)
						{
							minY = dP.Point.Y;
						}

						if (dP.Point.Y > maxY)
						{
							maxY = dP.Point.Y;
						}
					}

					// Fixed X limits apply only without autoscroll. With autoscroll on, the window
					// set by the scale setters or AddNextValue is used unchanged.
					if (!x_autoscroll)
					{
						if (!ScaleX_Min_Auto)
						{
							currMinX = ScaleX_Min;
						}
						if (!ScaleX_Max_Auto)
						{
							currMaxX = ScaleX_Max;
						}
					}

					if (!ScaleY_Min_Auto)
					{
						minY = ScaleY_Min;
					}
					if (!ScaleY_Max_Auto)
					{
						maxY = ScaleY_Max;
					}

					// With equal minY and maxY, the Y mapping would divide by zero. That case goes
					// to the else branch, which puts every point on the vertical middle.
					if (minY != maxY)
					{
						//Punkte auf Diagramm-Position umrechnen
						PointF[] pointsOnDiag = new PointF[dPoints.Count];
						float lastX = float.MinValue;
						for (int j = 0; j < dPoints.Count; ++j)
						{
							if (dPoints[j].Point.X == lastX)
								throw new Exception("Diagram may not contain two points with equal X-Positions");

							// X maps linearly onto 0..Width. Y is inverted with a 1-pixel margin:
							// Height 62, range 0..50, Y = 25 gives 62 - (1 + 0.5*60) = 31, minY
							// maps to 61 and maxY to 1.
							pointsOnDiag[j] =
								new PointF(
									((dPoints[j].Point.X - currMinX) / (currMaxX - currMinX)) * pb_Diagram.Width,													//X-Position
									pb_Diagram.Height - (1 + ((dPoints[j].Point.Y - minY) / (maxY - minY) * (pb_Diagram.Height - 2)))	//Y-Position
								);

							// Stores the pixel position on the point itself. MouseMove reads it
							// later to find the point nearest the cursor.
							dPoints[j].PointOnDiagram = pointsOnDiag[j];
						}

						switch (DiagramStyle)
						{
							case DiagramStyleType.Line:
								e.Graphics.DrawLines(new Pen(brushToUse, DiagramThickness), pointsOnDiag);
								break;

							case DiagramStyleType.Point:
								for (int j = 0; j < pointsOnDiag.Length; ++j)
								{
									e.Graphics.FillEllipse(brushToUse, pointsOnDiag[j].X - DiagramThickness, pointsOnDiag[j].Y, DiagramThickness * 2, DiagramThickness * 2);
								}
								break;

							case DiagramStyleType.Bar:
								for (int j = 0; j < pointsOnDiag.Length; ++j)
								{
									// Each bar runs from the bottom edge of the picture box up to
									// the mapped point.
									e.Graphics.DrawLine(new Pen(brushToUse, DiagramThickness), new PointF(pointsOnDiag[j].X, pb_Diagram.Height), pointsOnDiag[j]);
								}
								break;

							case DiagramStyleType.Filled:
								{
									// The polygon runs from the bottom-left corner through every
									// point to the bottom-right corner, then closes, so the area
									// under the curve is filled.
									List<PointF> flatList = new List<PointF>();
									flatList.Add(new PointF(0, pb_Diagram.Height));
									flatList.AddRange(pointsOnDiag);
									flatList.Add(new PointF(pb_Diagram.Width, pb_Diagram.Height));

									byte[] pathTypes = new byte[flatList.Count];
									pathTypes[0] = (byte)PathPointType.Start;
									for (int j = 1; j < pathTypes.Length; ++j)
									{
										pathTypes[j] = (byte)PathPointType.Line;
									}

									GraphicsPath graphicsPath = new GraphicsPath(flatList.ToArray(), pathTypes);
									Region graphicsRegion = new Region(graphicsPath);

									e.Graphics.FillRegion(brushToUse, graphicsRegion);
									break;
								}
						}
					}
					else
					{
						//Punkte auf Diagramm-Position umrechnen
						PointF[] pointsOnDiag = new PointF[dPoints.Count];
						float lastX = float.MinValue;
						for (int j = 0; j < dPoints.Count; ++j)
						{
							if (dPoints[j].Point.X == lastX)
								throw new Exception("Diagram may not contain two points with equal X-Positions");

							// Without a Y span, every point is placed at half the height. X is
							// still mapped, so Point and Bar styles keep their horizontal spread.
							pointsOnDiag[j] =
								new PointF(
									((dPoints[j].Point.X - currMinX) / (currMaxX - currMinX)) * pb_Diagram.Width,		//X-Position
									pb_Diagram.Height / 2f	//Y-Position
								);

							dPoints[j].PointOnDiagram = pointsOnDiag[j];
						}

						switch (DiagramStyle)
						{
							case DiagramStyleType.Line:
								// In Line style the flat case draws a single horizontal line
								// across the full width, not through the points.
								e.Graphics.DrawLine(new Pen(brushToUse, DiagramThickness), new Point(0, pb_Diagram.Height / 2), new Point(pb_Diagram.Width, pb_Diagram.Height / 2));
								break;

							case DiagramStyleType.Point:
								for (int j = 0; j < pointsOnDiag.Length; ++j)
								{
									e.Graphics.FillEllipse(brushToUse, pointsOnDiag[j].X - DiagramThickness, pointsOnDiag[j].Y, DiagramThickness * 2, DiagramThickness * 2);
								}
								break;

							case DiagramStyleType.Bar:
								for (int j = 0; j < pointsOnDiag.Length; ++j)
								{
									e.Graphics.DrawLine(new Pen(brushToUse, DiagramThickness), new PointF(pointsOnDiag[j].X, pb_Diagram.Height), pointsOnDiag[j]);
								}
								break;

							case DiagramStyleType.Filled:
								{
									List<PointF> flatList = new List<PointF>();
									flatList.Add(new PointF(0, pb_Diagram.Height));
									flatList.AddRange(pointsOnDiag);
									flatList.Add(new PointF(pb_Diagram.Width, pb_Diagram.Height));

									byte[] pathTypes = new byte[flatList.Count];
									pathTypes[0] = (byte)PathPointType.Start;
									for (int j = 1; j < pathTypes.Length; ++j)
									{
										pathTypes[j] = (byte)PathPointType.Line;
									}

									GraphicsPath graphicsPath = new GraphicsPath(flatList.ToArray(), pathTypes);
									Region graphicsRegion = new Region(graphicsPath);

									e.Graphics.FillRegion(brushToUse, graphicsRegion);
									break;
								}
						}
					}

					// Values under 1000 in magnitude get one decimal and larger ones none. Each
					// series with two or more points overwrites the labels, so the last such
					// series decides the text.
					if (Math.Abs(minY) < 1000)
					{
						lb_Min.Text = minY.ToString("0.0");
					}
					else
					{
						lb_Min.Text = minY.ToString("0");
					}
					if (Math.Abs(maxY) < 1000)
					{
						lb_Max.Text = maxY.ToString("0.0");
					}
					else
					{
						lb_Max.Text = maxY.ToString("0");
					}


					// PosPoint zeichnen das auf dem Diagramm angezeigt wird
					if (PosPoint_Enabled && posInfoPoint.PointOnDiagram != (PointF)new Point(0, 0))
					{
						// The marker is centred on the selected point, with a diameter of six
						// times DiagramThickness.
						e.Graphics.FillEllipse(new SolidBrush(PosPoint_Color), posInfoPoint.PointOnDiagram.X - (DiagramThickness * 3), posInfoPoint.PointOnDiagram.Y - (DiagramThickness * 3), DiagramThickness * 6, DiagramThickness * 6);
					}
				}
				else if (i == 0) //DiagramPoints.Count <= 1
				{
					// Only series 0 resets the labels to "0" when it has fewer than two points.
					// Other short series leave the labels unchanged.
					lb_Min.Text = "0";
					lb_Max.Text = "0";
				}
			}

			// UpdateXScale
			if (old_currMinX != currMinX || old_currMaxX != currMaxX || lastXSCVis != show_XScale)
			{
				// Rebuilds the X labels only when the window moved in this paint or the X scale
				// was toggled. The Show_XScale setter relies on this, since it only calls Refresh.
				lastXSCVis = show_XScale;
				UpdateXScale();
			}
		}
		#endregion


		#region Diagram refreshing
		/// <summary>
		/// Appends value at the next integer X of series 0 or 1, each series keeping its own
		/// counter.
		/// </summary>
		public void AddNextValue(float value, int diagramIndex = 0)
		{
			int pointXindex = 0;

			switch (diagramIndex)
			{
				case 0:
					pointXindex = xIndex0;
					xIndex0++;
					break;

				case 1:
					pointXindex = xIndex1;
					xIndex1++;
					break;

				default:
					throw new Exception("TODO Implement properly");
			}

			// With both X limits fixed and autoscroll on, the window slides right one unit at a
			// time until it holds the new index. Example: window 0..100 and index 101 gives
			// 1..101, keeping the width at 100.
			if (!ScaleX_Min_Auto && !ScaleX_Max_Auto && x_autoscroll)
			{
				while (pointXindex > currMaxX)
				{
					currMinX++;
					currMaxX++;
				}
			}
			else
			{
				throw new Exception("TODO Implement properly");
			}

			// The lock keeps this append from interleaving with Paint's sort and iteration of the
			// same list.
			lock (dPointLists[diagramIndex])
				dPointLists[diagramIndex].Add(new DiagramPoint(new PointF(pointXindex, value)));

			RefreshDiagram();
		}

		/// <summary>
		/// The integer point is wrapped as a DiagramPoint and appended. The repaint is queued on
		/// the UI thread when called from elsewhere.
		/// </summary>
		public void AddPoint(Point pointToAdd, int diagramIndex = 0)
		{
			lock (dPointLists[diagramIndex])
				dPointLists[diagramIndex].Add(new DiagramPoint(pointToAdd));
			RefreshDiagram();
		}

		public void AddPoint(PointF pointToAdd, int diagramIndex = 0)
		{
			lock (dPointLists[diagramIndex])
				dPointLists[diagramIndex].Add(new DiagramPoint(pointToAdd));
			RefreshDiagram();
		}

		/// <summary>
		/// The whole enumeration runs under the series lock, so Paint never sees a half-added
		/// batch.
		/// </summary>
		public void AddPoints(IEnumerable<Point> pointsToAdd, int diagramIndex = 0)
		{
			lock (dPointLists[diagramIndex])
			foreach (Point p in pointsToAdd)
			{
				dPointLists[diagramIndex].Add(new DiagramPoint(p));
			}

			RefreshDiagram();
		}

		public void AddPoints(IEnumerable<PointF> pointsToAdd, int diagramIndex = 0)
		{
			lock (dPointLists[diagramIndex])
			foreach (PointF p in pointsToAdd)
			{
				dPointLists[diagramIndex].Add(new DiagramPoint(p));
			}

			RefreshDiagram();
		}

		/// <summary>
		/// Each list is cleared under its own lock, one after another. A repaint between two clears
		/// can still show the series not yet cleared.
		/// </summary>
		public void ClearPoints()
		{
			for (int i = 0; i < dPointLists.Length; i++)
			{
				lock (dPointLists[i])
					dPointLists[i].Clear();
			}

			RefreshAll();
		}

		/// <summary>
		/// Safe to call from any thread. Off the UI thread it re-queues itself with BeginInvoke and
		/// returns without waiting for the repaint.
		/// </summary>
		private void RefreshDiagram()
		{
			//Thread sicher den PictureBox refreshen...
			if (InvokeRequired)
			{
				BeginInvoke(new ThreadStart(RefreshDiagram));
				return;
			}

			pb_Diagram.Refresh();
		}

		/// <summary>
		/// Same marshalling as RefreshDiagram, but it repaints the whole control, labels included,
		/// not just the picture box.
		/// </summary>
		private void RefreshAll()
		{
			//Thread sicher das Control refreshen...
			if (InvokeRequired)
			{
				BeginInvoke(new ThreadStart(RefreshAll));
				return;
			}

			this.Refresh();
		}

		#region ContextMenuStrip

		private void toolStripMenuItem1_CheckedChanged(object sender, EventArgs e)
		{
			ScaleY_Max_Auto = autoMaxYMenuItem.Checked;
		}

		/// <summary>
		/// Empty text is ignored so the user can clear the box while typing. A parse error or a
		/// rejected range shows a message and restores the stored value.
		/// </summary>
		private void toolStripTextBox1_TextChanged(object sender, EventArgs e)
		{
			if (scaleYMaxTextBox.Text != null && scaleYMaxTextBox.Text != "")
			{
				try
				{
					ScaleY_Max = Convert.ToSingle(scaleYMaxTextBox.Text);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Invalid value: " + ex.Message);
					scaleYMaxTextBox.Text = scaleY_Max.ToString();
				}
			}
		}

		private void autoMinYMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			ScaleY_Min_Auto = autoMinYMenuItem.Checked;
		}

		private void toolStripTextBox2_TextChanged(object sender, EventArgs e)
		{
			if (scaleYMinTextBox.Text != null && scaleYMinTextBox.Text != "")
			{
				try
				{
					ScaleY_Min = Convert.ToSingle(scaleYMinTextBox.Text);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Invalid value: " + ex.Message);
					scaleYMinTextBox.Text = scaleY_Min.ToString();
				}
			}
		}

		private void autoMaxXMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			ScaleX_Max_Auto = autoMaxXMenuItem.Checked;
		}

		private void scaleXMaxTextBox_TextChanged(object sender, EventArgs e)
		{
			if (scaleXMaxTextBox.Text != null && scaleXMaxTextBox.Text != "")
			{
				try
				{
					ScaleX_Max = Convert.ToSingle(scaleXMaxTextBox.Text);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Invalid value: " + ex.Message);
					scaleXMaxTextBox.Text = scaleX_Max.ToString();
				}
			}
		}

		private void autoMinXMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			ScaleX_Min_Auto = autoMinXMenuItem.Checked;
		}

		private void scaleXMinTextBox_TextChanged(object sender, EventArgs e)
		{
			if (scaleXMinTextBox.Text != null && scaleXMinTextBox.Text != "")
			{
				try
				{
					ScaleX_Min = Convert.ToSingle(scaleXMinTextBox.Text);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Invalid value: " + ex.Message);
					scaleXMinTextBox.Text = scaleX_Min.ToString();
				}
			}
		}
		#endregion


		private void grid1ToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			BackGrid1_Enabled = grid1ToolStripMenuItem.Checked;
		}

		private void grid2ToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			BackGrid2_Enabled = grid2ToolStripMenuItem.Checked;
		}

		private void infoPointMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			PosPoint_Enabled = infoPointMenuItem.Checked;
		}

		private void showXScaleToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Show_XScale = showXScaleToolStripMenuItem.Checked;
		}

		/// <summary>
		/// The style items act like a radio group. The first checked item that differs from the
		/// current style wins, and the DiagramStyle setter then unchecks the others. The setter's
		/// own Checked changes raise this handler again, but by then nothing differs, so it stops.
		/// </summary>
		private void diagStyle_ToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			DiagramStyleType tmp = DiagramStyle;

			if (DiagramStyle != DiagramStyleType.Line && lineToolStripMenuItem.Checked)
			{
				tmp = DiagramStyleType.Line;
			}
			else if (DiagramStyle != DiagramStyleType.Point && pointToolStripMenuItem.Checked)
			{
				tmp = DiagramStyleType.Point;
			}
			else if (DiagramStyle != DiagramStyleType.Bar && barToolStripMenuItem.Checked)
			{
				tmp = DiagramStyleType.Bar;
			}
			else if (DiagramStyle != DiagramStyleType.Filled && filledToolStripMenuItem.Checked)
			{
				tmp = DiagramStyleType.Filled;
			}

			if (tmp != DiagramStyle)
			{
				DiagramStyle = tmp;
			}
		}
		#endregion

		private void pb_Diagram_MouseEnter(object sender, EventArgs e)
		{
			lb_MousePos.Visible = PosPoint_Enabled;
		}

		/// <summary>
		/// Resets the selection so Paint stops drawing the marker once the mouse leaves the
		/// diagram.
		/// </summary>
		private void pb_Diagram_MouseLeave(object sender, EventArgs e)
		{
			lb_MousePos.Visible = false;
			posInfoPoint = new DiagramPoint(new PointF(0, 0));
			pb_Diagram.Refresh();
		}

		/// <summary>
		/// Finds the point of series 0 nearest the cursor horizontally, using the pixel positions
		/// stored by the last Paint. It shows that point's X and Y in the info label.
		/// </summary>
		private void pb_Diagram_MouseMove(object sender, MouseEventArgs e)
		{
			if (PosPoint_Enabled)
			{
				List<DiagramPoint> dPoints = dPointLists[0];
				if (dPoints.Count > 0)
				{
					DiagramPoint nextPoint;

					nextPoint = dPoints[0];
					if (dPoints.Count == 1)
					{
						nextPoint = dPoints[0];
					}
					else
					{
						for (int i = 0; i < dPoints.Count; ++i)
						{
							// Walks the sorted points and stops at the first one whose Helper.Diff
							// to the mouse X is smaller than the next point's. The last point is
							// taken when no earlier point qualifies.
							if (i == dPoints.Count - 1 || Helper.Diff(dPoints[i].PointOnDiagram.X, e.X) < Helper.Diff(dPoints[i + 1].PointOnDiagram.X, e.X))
							{
								nextPoint = dPoints[i];
								break;
							}
						}
					}

					lb_MousePos.Text = (nextPoint.Point.X < 1000 ? nextPoint.Point.X.ToString("0.0") : nextPoint.Point.X.ToString("0")) + "\r\n" +
									   (nextPoint.Point.Y < 1000 ? nextPoint.Point.Y.ToString("0.0") : nextPoint.Point.Y.ToString("0"));

					// Repaints only when the selection changes, so plain mouse movement does not
					// redraw the diagram every time.
					if (posInfoPoint.PointOnDiagram != nextPoint.PointOnDiagram)
					{
						posInfoPoint = nextPoint;
						pb_Diagram.Refresh();
					}
				}
			}
		}
		#endregion


		#region Eigenschaften (Eigenes Menü)

		#region Style
		/// <summary>
		/// Setting the style checks exactly one style menu item and repaints.
		/// </summary>
		[Category("DiagramViewer-Style")]
		[Description("Stil des Diagramms")]
		[DefaultValue(DiagramStyleType.Line)]
		public DiagramStyleType DiagramStyle
		{
			get
			{
				return diagramStyle;
			}

			set
			{
				diagramStyle = value;
				lineToolStripMenuItem.Checked = value == DiagramStyleType.Line;
				pointToolStripMenuItem.Checked = value == DiagramStyleType.Point;
				barToolStripMenuItem.Checked = value == DiagramStyleType.Bar;
				filledToolStripMenuItem.Checked = value == DiagramStyleType.Filled;

				Refresh();
			}
		}

		[Category("DiagramViewer-Style")]
		[Description("Dicke der Diagramm-Linie")]
		[DefaultValue(1)]
		public int DiagramThickness
		{
			get
			{
				return diagramThickness;
			}

			set
			{
				diagramThickness = value;
				Refresh();
			}
		}

		[Category("DiagramViewer-Style")]
		[Description("Diagramm-Farbe 1")]
		[DefaultValue(typeof(Color), "Red")]
		public Color DiagramColor1
		{
			get
			{
				return diagramColor1;
			}

			set
			{
				diagramColor1 = value;
				Refresh();
			}
		}

		[Category("DiagramViewer-Style")]
		[Description("Diagramm-Farbe 2")]
		[DefaultValue(typeof(Color), "Blue")]
		public Color DiagramColor2
		{
			get
			{
				return diagramColor2;
			}

			set
			{
				diagramColor2 = value;
				Refresh();
			}
		}

		[Category("DiagramViewer-Style")]
		[Description("Hintergrundfarbe des Diagramms")]
		[DefaultValue(typeof(Color), "White")]
		public Color DiagramBackColor
		{
			get
			{
				return diagramBackColor;
			}

			set
			{
				diagramBackColor = value;
				Refresh();
			}
		}


		[Category("DiagramViewer-Style")]
		[Description("Gibt an ob ein mit der Maus ausgewählter Punkt angezeigt wird")]
		[DefaultValue(true)]
		public bool PosPoint_Enabled
		{
			get
			{
				return posPoint_Enabled;
			}

			// The setter mirrors the flag into the menu item. The resulting CheckedChanged sets
			// the property again with the same value, which changes nothing further.
			set
			{
				posPoint_Enabled = value;
				infoPointMenuItem.Checked = PosPoint_Enabled;
				Refresh();
			}
		}

		[Category("DiagramViewer-Style")]
		[Description("Farbe des PosPoint")]
		[DefaultValue(typeof(Color), "Black")]
		public Color PosPoint_Color
		{
			get
			{
				return posPoint_Color;
			}

			set
			{
				posPoint_Color = value;
				Refresh();
			}
		}


		[Category("DiagramViewer-Style")]
		[Description("Gibt an ob die Hintergrund-Raster-Linie 1 sichtbar ist")]
		[DefaultValue(true)]
		public bool BackGrid1_Enabled
		{
			get
			{
				return backGrid1_Enabled;
			}

			set
			{
				backGrid1_Enabled = value;
				grid1ToolStripMenuItem.Checked = BackGrid1_Enabled;
				Refresh();
			}
		}

		[Category("DiagramViewer-Style")]
		[Description("Farbe der Hintergrund-Raster-Linie 1")]
		[DefaultValue(typeof(Color), "LightGray")]
		public Color BackGrid1_Color
		{
			get
			{
				return backGrid1_Color;
			}

			set
			{
				backGrid1_Color = value;
				Refresh();
			}
		}

		[Category("DiagramViewer-Style")]
		[Description("Dicke der Hintergrund-Raster-Linie 1")]
		[DefaultValue(1)]
		public int BackGrid1_Thickness
		{
			get
			{
				return backGrid1_Thickness;
			}

			set
			{
				backGrid1_Thickness = value;
				Refresh();
			}
		}

		[Category("DiagramViewer-Style")]
		[Description("Anzahl der Kästchen beim Hintergrund-Raster 1 in der X-Achse")]
		[DefaultValue(20)]
		public int BackGrid1_Raster_X
		{
			get
			{
				return backGrid1_Raster_X;
			}

			// Values below 2 are silently ignored. This keeps the grid and label divisions well
			// away from dividing by zero.
			set
			{
				if (value >= 2)
				{
					backGrid1_Raster_X = value;
					Refresh();
				}
			}
		}

		[Category("DiagramViewer-Style")]
		[Description("Anzahl der Kästchen beim Hintergrund-Raster 1 in der Y-Achse")]
		[DefaultValue(10)]
		public int BackGrid1_Raster_Y
		{
			get
			{
				return backGrid1_Raster_Y;
			}

			set
			{
				if (value >= 2)
				{
					backGrid1_Raster_Y = value;
					Refresh();
				}
			}
		}


		[Category("DiagramViewer-Style")]
		[Description("Gibt an ob die Hintergrund-Raster-Linie 2 sichtbar ist")]
		[DefaultValue(true)]
		public bool BackGrid2_Enabled
		{
			get
			{
				return backGrid2_Enabled;
			}

			set
			{
				backGrid2_Enabled = value;
				grid2ToolStripMenuItem.Checked = BackGrid2_Enabled;
				Refresh();
			}
		}

		[Category("DiagramViewer-Style")]
		[Description("Farbe der Hintergrund-Raster-Linie 2")]
		[DefaultValue(typeof(Color), "LightGray")]
		public Color BackGrid2_Color
		{
			get
			{
				return backGrid2_Color;
			}

			set
			{
				backGrid2_Color = value;
				Refresh();
			}
		}

		[Category("DiagramViewer-Style")]
		[Description("Dicke der Hintergrund-Raster-Linie 2")]
		[DefaultValue(2)]
		public int BackGrid2_Thickness
		{
			get
			{
				return backGrid2_Thickness;
			}

			set
			{
				backGrid2_Thickness = value;
				Refresh();
			}
		}

		[Category("DiagramViewer-Style")]
		[Description("Anzahl der Kästchen beim Hintergrund-Raster 2 in der X-Achse")]
		[DefaultValue(4)]
		public int BackGrid2_Raster_X
		{
			get
			{
				return backGrid2_Raster_X;
			}

			set
			{
				if (value >= 2)
				{
					backGrid2_Raster_X = value;
					Refresh();
				}
			}
		}

		[Category("DiagramViewer-Style")]
		[Description("Anzahl der Kästchen beim Hintergrund-Raster 2 in der Y-Achse")]
		[DefaultValue(2)]
		public int BackGrid2_Raster_Y
		{
			get
			{
				return backGrid2_Raster_Y;
			}

			set
			{
				if (value >= 2)
				{
					backGrid2_Raster_Y = value;
					Refresh();
				}
			}
		}


		[Category("DiagramViewer-Style")]
		[Description("Gibt an ob die Skalierung der X-Werte unten im Raster des BackGrid2 angezeigt wird")]
		[DefaultValue(true)]
		public bool Show_XScale
		{
			get
			{
				return show_XScale;
			}

			// Only repaints. Paint notices the change against lastXSCVis and calls UpdateXScale,
			// which resizes the picture box and rebuilds the labels.
			set
			{
				show_XScale = value;
				showXScaleToolStripMenuItem.Checked = Show_XScale;
				Refresh();
			}
		}

		[Category("DiagramViewer-Style")]
		[Description("Gibt an ob beim Zeichnen Antialiasing verwendet wird")]
		[DefaultValue(false)]
		public bool AntiAliasing
		{
			get
			{
				return antiAliasing;
			}

			set
			{
				antiAliasing = value;
				Refresh();
			}
		}
		#endregion


		#region Scale
		[Category("DiagramViewer-Scale")]
		[Description("Gibt an ob die Größe automatisch an die kleinsten X-Werte angepasst wird")]
		[DefaultValue(false)]
		public bool X_Autoscroll
		{
			get
			{
				return x_autoscroll;
			}

			// Switches between Paint fitting the X window to the data (false) and the window being
			// moved only by the scale setters and AddNextValue (true).
			set
			{
				x_autoscroll = value;
				Refresh();
			}
		}

		[Category("DiagramViewer-Scale")]
		[Description("Gibt an ob die Größe automatisch an die kleinsten X-Werte angepasst wird")]
		[DefaultValue(true)]
		public bool ScaleX_Min_Auto
		{
			get
			{
				return scaleX_Min_Auto;
			}

			set
			{
				scaleX_Min_Auto = value; ;
				autoMinXMenuItem.Checked = scaleX_Min_Auto;
				scaleXMinTextBox.Enabled = !scaleX_Min_Auto;
				Refresh();
			}
		}

		[Category("DiagramViewer-Scale")]
		[Description("X-Wert, der dem unteren Rand des Diagramms entspricht (nur aktiv wenn AutoScaleX == false)")]
		[DefaultValue(0f)]
		public float ScaleX_Min
		{
			get
			{
				return scaleX_Min;
			}

			// Rejects any value not below ScaleX_Max with a message. It then reassigns the current
			// value, which runs the else branch and writes the old value back into the text box.
			set
			{
				if (value >= scaleX_Max)
				{
					MessageBox.Show("ScaleX_Min must be smaller than ScaleX_Max");
					ScaleX_Min = scaleX_Min;
				}
				else
				{
					scaleX_Min = value;
					this.scaleXMinTextBox.Text = scaleX_Min.ToString();

					// Any change to a fixed X limit resets the window to the limits, dropping any
					// sliding done by AddNextValue.
					currMaxX = ScaleX_Max;
					currMinX = ScaleX_Min;

					Refresh();
				}
			}
		}

		[Category("DiagramViewer-Scale")]
		[Description("Gibt an ob die Größe automatisch an die größten X-Werte angepasst wird")]
		[DefaultValue(true)]
		public bool ScaleX_Max_Auto
		{
			get
			{
				return scaleX_Max_Auto;
			}

			set
			{
				scaleX_Max_Auto = value;
				autoMaxXMenuItem.Checked = scaleX_Max_Auto;
				scaleXMaxTextBox.Enabled = !scaleX_Max_Auto;
				Refresh();
			}
		}

		[Category("DiagramViewer-Scale")]
		[Description("X-Wert, der dem oberen Rand des Diagramms entspricht (nur aktiv wenn AutoScaleX == false)")]
		[DefaultValue(100f)]
		public float ScaleX_Max
		{
			get
			{
				return scaleX_Max;
			}

			// Mirror of ScaleX_Min's setter: values not above ScaleX_Min are rejected and the text
			// box is restored. Accepted values also reset the X window.
			set
			{
				if (value <= scaleX_Min)
				{
					MessageBox.Show("ScaleX_Max must be greater than ScaleX_Min");
					ScaleX_Max = scaleX_Max;
				}
				else
				{
					scaleX_Max = value;
					this.scaleXMaxTextBox.Text = scaleX_Max.ToString();

					currMaxX = ScaleX_Max;
					currMinX = ScaleX_Min;

					Refresh();
				}
			}
		}

		[Category("DiagramViewer-Scale")]
		[Description("Gibt an ob die Größe automatisch an die kleinsten Y-Werte angepasst wird")]
		[DefaultValue(true)]
		public bool ScaleY_Min_Auto
		{
			get
			{
				return scaleY_Min_Auto;
			}

			set
			{
				scaleY_Min_Auto = value;
				autoMinYMenuItem.Checked = scaleY_Min_Auto;
				scaleYMinTextBox.Enabled = !scaleY_Min_Auto;
				Refresh();
			}
		}

		[Category("DiagramViewer-Scale")]
		[Description("Y-Wert, der dem unteren Rand des Diagramms entspricht (nur aktiv wenn AutoScaleY == false)")]
		[DefaultValue(0f)]
		public float ScaleY_Min
		{
			get
			{
				return scaleY_Min;
			}

			set
			{
				// Values not below ScaleY_Max are rejected with a message, and the current value
				// is reassigned to restore the text box. Unlike the X setters, this one touches no
				// window state.
				if (value >= scaleY_Max)
				{
					MessageBox.Show("ScaleY_Min must be smaller than ScaleY_Max");
					ScaleY_Min = scaleY_Min;
				}
				else
				{
					scaleY_Min = value;
					this.scaleYMinTextBox.Text = scaleY_Min.ToString();
					Refresh();
				}
			}
		}

		[Category("DiagramViewer-Scale")]
		[Description("Gibt an ob die Größe automatisch an die größten Y-Werte angepasst wird")]
		[DefaultValue(true)]
		public bool ScaleY_Max_Auto
		{
			get
			{
				return scaleY_Max_Auto;
			}

			set
			{
				scaleY_Max_Auto = value;
				autoMaxYMenuItem.Checked = scaleY_Max_Auto;
				scaleYMaxTextBox.Enabled = !scaleY_Max_Auto;
				Refresh();
			}
		}

		[Category("DiagramViewer-Scale")]
		[Description("Y-Wert, der dem oberen Rand des Diagramms entspricht (nur aktiv wenn AutoScaleY == false)")]
		[DefaultValue(50f)]
		public float ScaleY_Max
		{
			get
			{
				return scaleY_Max;
			}

			set
			{
				if (value <= scaleY_Min)
				{
					MessageBox.Show("ScaleY_Max must be greater than ScaleY_Min");
					ScaleY_Max = scaleY_Max;
				}
				else
				{
					scaleY_Max = value;
					this.scaleYMaxTextBox.Text = scaleY_Max.ToString();
					Refresh();
				}
			}
		}
		#endregion 

		#endregion
	}
}
