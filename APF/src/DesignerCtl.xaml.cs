/*
 * A WPF control on which the user draws two polylines, an upper border and a lower border, edits
 * them by dragging their points, and writes them and a set of numeric settings to XML or reads
 * them back. Each point is kept as a fraction of the control's ActualWidth and ActualHeight, so
 * PaintGrid, PaintLines and CreatePolygons can rebuild every shape from the point lists after a
 * resize or a drag. For each border three lists must stay in step: ellipse i sits on point i, and
 * line i joins point i to point i+1. Clicks add points through UserControl_MouseUp and SavePoint,
 * while UserControl_MouseMove stretches the pending segment and keeps it from crossing the other
 * border. A right click finishes a border, shades it and raises its event; once both borders are
 * finished, the ellipses get drag handlers. Save calls ScalePattern first, which trims both
 * borders so they start and end at the same X.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using System.Collections.Generic;
using System.Windows.Shapes;
using System.Xml;

namespace APF
{
    public partial class DesignerCtl : UserControl
    {
        #region Custom Events
        /// <summary>
        /// Raised from UserControl_MouseMove with the whole-degree angle of the segment now being
        /// drawn, as computed by GetAngle.
        /// </summary>
        public delegate void DAngleChanged(DesignerCtl sender, int Angle);
        public event DAngleChanged OnAngleChanged;

        /// <summary>
        /// Raised with true when a right click finishes that border, and with false for both
        /// borders from Clear.
        /// </summary>
        public delegate void DPartDrawn(DesignerCtl sender, bool Drawn);
        public event DPartDrawn OnTopPartDrawn;
        public event DPartDrawn OnBottomPartDrawn;
        #endregion

        #region Vars
        /// <summary>
        /// Half the 10 px size of a selection ellipse. It is subtracted from a point's pixel
        /// position to centre the ellipse, and it is also the margin kept at the left and right
        /// edges when the first or last point is dragged.
        /// </summary>
        private const int SelSize = 5;
        /// <summary>
        /// Number of horizontal bands in the grid: PaintGrid draws YSteps - 1 lines and YSteps
        /// labels. It is also the lowest MaxBars allowed, and it sets the highest MinBars allowed,
        /// 1000 - YSteps.
        /// </summary>
        private const int YSteps = 10;

        /// <summary>
        /// Selects which border clicks add points to. While it is None, UserControl_MouseUp and
        /// UserControl_MouseMove do nothing.
        /// </summary>
        private DrawingModeType m_drawingMode;

        /// <summary>
        /// List of points in top pattern
        /// </summary>
        private readonly List<Point> Upper = new List<Point>();

        /// <summary>
        /// List of lines in top pattern
        /// </summary>
        private readonly List<Line> UpperLines = new List<Line>();

        /// <summary>
        /// List of selection points
        /// </summary>
        private readonly List<Ellipse> UpperSel = new List<Ellipse>();

        /// <summary>
        /// Is top preset drawn
        /// </summary>
        private bool m_bTopDrawn;

        /// <summary>
        /// List of points in bottom pattern
        /// </summary>
        private readonly List<Point> Lower = new List<Point>();

        /// <summary>
        /// List of lines in bottom pattern
        /// </summary>
        private readonly List<Line> LowerLines = new List<Line>();

        /// <summary>
        /// List of selection points
        /// </summary>
        private readonly List<Ellipse> LowerSel = new List<Ellipse>();

        /// <summary>
        /// Is bottom pattern drawn
        /// </summary>
        private bool m_bBottomDrawn;

        /// <summary>
        /// The segment that follows the mouse from the last stored point. Each click creates it
        /// with zero length, and SavePoint adds it to the border's line list on the next click, so
        /// line i always ends at point i + 1.
        /// </summary>
        private Line CurrentLine;

        /// <summary>
        /// List of Y grid lines
        /// </summary>
        private readonly List<Line> YLines = new List<Line>();

        /// <summary>
        /// List of Y labels
        /// </summary>
        private readonly List<TextBlock> YText = new List<TextBlock>();

        /// <summary>
        /// Pixel position of the last stored point. A zero in either coordinate makes
        /// UserControl_MouseMove treat drawing as not started yet.
        /// </summary>
        private double startX = 0;
        private double startY = 0;

        /// <summary>
        /// The settings object that GetDataContext hands out. The property setters below only write
        /// values inside their ranges, so these starting values stay until a valid value arrives.
        /// Load falls back to the same numbers for missing elements.
        /// </summary>
        private readonly AprEntry m_dataContext = new AprEntry
{
	Title = "",
	Description = "",
	MaxBars = 50,
	MinBars = 10,
	FitnessThreshold = 0.3,
	BreakoutErrorThreshold = 0.3,
	PointBreakoutErrorThreshold = 0.25,
	ChannelError = 0.3,
	PointError = 0.2
};


        /// <summary>
        /// Shaded areas: PolygonLow fills from the lower border down to the bottom edge, and
        /// PolygonHigh fills from the upper border up to the top edge. Each is null while it is not
        /// built.
        /// </summary>
        private Polygon PolygonLow;
        private Polygon PolygonHigh;

        /// <summary>
        /// Loaded from the Pencil.cur resource in the constructor and left null when no stream is
        /// obtained. The DrawingMode setter assigns it to Cursor.
        /// </summary>
        private readonly Cursor DrawingCursor;

        #region Selection

        //Bounds
        private double SelMinX;
        /// <summary>
        /// Together with SelMinX, this is the pixel X range the dragged point may move within. It
        /// is set in SelEllipse_OnMouseDown from the neighbouring points.
        /// </summary>
        private double SelMaxX;

        /// <summary>
        /// Lines of the opposite border, which the dragged point's segment is tested against on
        /// every move.
        /// </summary>
        private List<Line> SelLinesDoNotCross;
        /// <summary>
        /// The point list (Upper or Lower) that holds the dragged point, which sits at position
        /// SelIndex.
        /// </summary>
        private List<Point> SelPoints;
        /// <summary>
        /// The segment that ends at the dragged point. It is null for a border's first point.
        /// </summary>
        private Line SelLeftLine;
        /// <summary>
        /// The segment that starts at the dragged point. It is null for a border's last point.
        /// </summary>
        private Line SelRightLine;
        /// <summary>
        /// Last mouse position in pixels that passed the drag checks. Each move shifts the ellipse
        /// by the difference from it, and mouse up stores it as the new point.
        /// </summary>
        private Point SelStartPos;
        /// <summary>
        /// Fixed end of the segment used in the crossing test: the left neighbour's pixel position,
        /// or the right neighbour's for a first point, or (0,0) when the border has only one point.
        /// </summary>
        private Point SelStartCheck;
        /// <summary>
        /// True only between a mouse down on a selection ellipse and its mouse up. It gates
        /// SelEllipse_OnMouseMove.
        /// </summary>
        private bool SelMoveStarted = false;
        private int SelIndex = 0;

        #endregion

        #endregion

        #region Construct & Parse

        /// <summary>
        /// Starts with no drawing mode and loads the pencil cursor that the DrawingMode setter
        /// shows while drawing.
        /// </summary>
        public DesignerCtl()
        {
            InitializeComponent();
            m_drawingMode = DrawingModeType.None;
            // A pack-style relative URI into the APF assembly's resources.
            var uri = new Uri("/APF;component/Images/Pencil.cur", UriKind.RelativeOrAbsolute);
            StreamResourceInfo sri = Application.GetResourceStream(uri);
            if (sri != null)
            {
                Stream stm = sri.Stream;
                if (stm != null)
                    DrawingCursor = new Cursor(stm);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting Upper or Lower resets the drawing start and shows the pencil cursor. Setting
        /// None only stores the value and leaves the cursor alone, so UserControl_MouseUp sets the
        /// arrow itself.
        /// </summary>
        public DrawingModeType DrawingMode
        {
            get
            {
                return m_drawingMode;
            }
            set
            {
                m_drawingMode = value;

                if (m_drawingMode == DrawingModeType.None)
                    return;

                StartDraw();
                Cursor = DrawingCursor;
            }
        }

        /// <summary>
        /// Getter is private: within this code it is read only by Save. Outside readers go through
        /// GetDataContext. The same holds for the properties below.
        /// </summary>
        public string Title
        {
            private get { return m_dataContext.Title; }
            set
            {
                m_dataContext.Title = value;
            }
        }

        public string Notes
        {
            private get { return m_dataContext.Description; }
            set
            {
                m_dataContext.Description = value;
            }
        }

        /// <summary>
        /// Values outside 10..1000 are ignored without an error. For example, MaxBars = 5 keeps the
        /// current value, and a Load of such a value keeps what was there before. It is not checked
        /// against MinBars.
        /// </summary>
        public int MaxBars
        {
            private get { return m_dataContext.MaxBars; }
            set
            {
                if (value >= YSteps && value <= 1000)
                    m_dataContext.MaxBars = value;
            }
        }

        /// <summary>
        /// Accepts 1..990 inclusive. Other values are ignored.
        /// </summary>
        public int MinBars
        {
            private get { return m_dataContext.MinBars; }
            set
            {
                if (value >= 1 && value <= (1000 - YSteps))
                    m_dataContext.MinBars = value;
            }
        }

        /// <summary>
        /// Accepts 0 to 0.95 inclusive. For example, 0.96 leaves the current value.
        /// </summary>
        public double FitnessThreshold
        {
            private get { return m_dataContext.FitnessThreshold; }
            set
            {
                if (value >= 0.0 && (value <= 0.95))
                    m_dataContext.FitnessThreshold = value;//FitnessThreshold: From 0.00% to 95%; Default = 30%.
            }
        }

        /// <summary>
        /// Accepts 0..1 inclusive. The next three properties use the same range.
        /// </summary>
        public double BreakoutErrorThreshold
        {
            private get { return m_dataContext.BreakoutErrorThreshold; }
            set
            {
                if (value >= 0 && (value <= 1))
                    m_dataContext.BreakoutErrorThreshold = value;
            }
        }

        public double PointBreakoutErrorThreshold
        {
            private get { return m_dataContext.PointBreakoutErrorThreshold; }
            set
            {
                if (value >= 0 && (value <= 1))
                    m_dataContext.PointBreakoutErrorThreshold = value;
            }
        }

        public double ChannelError
        {
            private get { return m_dataContext.ChannelError; }
            set
            {
                if (value >= 0 && (value <= 1))
                    m_dataContext.ChannelError = value;
            }
        }

        public double PointError
        {
            private get { return m_dataContext.PointError; }
            set
            {
                if (value >= 0 && (value <= 1))
                    m_dataContext.PointError = value;
            }
        }



        /// <summary>
        /// Returns the field itself, not a copy, so a caller that sets its members skips the range
        /// checks above.
        /// </summary>
        public AprEntry GetDataContext
        {
            get
            {
                return m_dataContext;
            }
        }
        #endregion

        #region Events

        #region Drawing

        /// <summary>
        /// Resets the designer to an empty grid. It does not touch the settings or the drawing
        /// mode.
        /// </summary>
        public void Clear()
        {
            G.Children.Clear();
            Upper.Clear();
            UpperSel.Clear();
            UpperLines.Clear();
            Lower.Clear();
            LowerSel.Clear();
            LowerLines.Clear();
            YLines.Clear();
            YText.Clear();
            // G.Children.Clear removed the grid lines and labels, and YLines/YText were emptied,
            // so PaintGrid builds new ones here instead of moving the old ones.
            PaintGrid();
            PolygonHigh = null;
            PolygonLow = null;
            m_bTopDrawn = m_bBottomDrawn = false;

            if (OnTopPartDrawn != null)
                OnTopPartDrawn(this, false);

            if (OnBottomPartDrawn != null)
                OnBottomPartDrawn(this, false);
        }

        #endregion

        #region File

        /// <summary>
        /// Writes the settings, trims the borders with ScalePattern, and writes each border twice:
        /// as integer percentages of the pattern's bounding box, and as the raw width/height
        /// fractions that Load reads back. Both borders need at least one point, because MaxX and
        /// the other bounds call Min/Max on each list, and those throw on an empty list.
        /// </summary>
        public void Save(XmlElement elDesigner, XmlDocument xDoc)
        {
            XmlElement el = xDoc.CreateElement("Title");
            elDesigner.AppendChild(el);
            el.InnerText = Title;

            elDesigner.AppendChild(el = xDoc.CreateElement("Notes"));
            el.InnerText = Notes;

            elDesigner.AppendChild(el = xDoc.CreateElement("MaxBars"));
            el.InnerText = MaxBars.ToString();

            elDesigner.AppendChild(el = xDoc.CreateElement("MinBars"));
            el.InnerText = MinBars.ToString();

            elDesigner.AppendChild(el = xDoc.CreateElement("FitnessThreshold"));
            el.InnerText = FitnessThreshold.ToString();

            elDesigner.AppendChild(el = xDoc.CreateElement("BreakoutErrorThreshold"));
            el.InnerText = BreakoutErrorThreshold.ToString();

            elDesigner.AppendChild(el = xDoc.CreateElement("PointBreakoutErrorThreshold"));
            el.InnerText = PointBreakoutErrorThreshold.ToString();

            elDesigner.AppendChild(el = xDoc.CreateElement("ChannelError"));
            el.InnerText = ChannelError.ToString();

            elDesigner.AppendChild(el = xDoc.CreateElement("PointError"));
            el.InnerText = PointError.ToString();


            // The bounds are taken before ScalePattern, so the logical values are relative to the
            // untrimmed box. Trimmed points lie on existing segments, so they stay inside it.
            double MaxXO = MaxX;
            double MinXO = MinX;
            double MaxYO = MaxY;
            double MinYO = MinY;

            // After this call, both borders start and end at the same X, which the logical values
            // below reflect.
            ScalePattern();

            //fix pattern
            CreatePolygons(DrawingModeType.Lower);
            CreatePolygons(DrawingModeType.Upper);

            //We save logical points
            string xmlNodeName = "LogicalHigh";
            // The first pass writes Upper under LogicalHigh; the name is then switched so the
            // second pass writes Lower under LogicalLow.
            foreach (List<Point> list in new[] {Upper, Lower})
            {
                elDesigner.AppendChild(el = xDoc.CreateElement(xmlNodeName));

                foreach (Point point in list)
                {
                    XmlElement pointEl = xDoc.CreateElement("Point");
                    el.AppendChild(pointEl);
                    XmlElement sel = xDoc.CreateElement("X");
                    // X is scaled to 0..100 across the box, and the int cast truncates. For
                    // example, X 0.25 with MinXO 0.1 and MaxXO 0.7 gives 0.15/0.6*100 = 25.
                    sel.InnerText = ((int)(100 * ((point.X - MinXO) / (MaxXO - MinXO)))).ToString();
                    pointEl.AppendChild(sel);
                    sel = xDoc.CreateElement("Y");
                    // Y is flipped because screen Y grows downward, so the top of the box writes
                    // as 100. For example, Y 0.2 with MinYO 0.2 and MaxYO 0.6 gives 100*(1 - 0) =
                    // 100.
                    sel.InnerText = ((int)(100 * (1 - (point.Y - MinYO) / (MaxYO - MinYO)))).ToString();
                    pointEl.AppendChild(sel);
                }

                xmlNodeName = "LogicalLow";
            }

            //We also need to save actual pixel values
            xmlNodeName = "High";
            // Same two-pass naming: Upper under High, then Lower under Low, as fractions of the
            // control's size.
            foreach (List<Point> list in new[] { Upper, Lower })
            {
                elDesigner.AppendChild(el = xDoc.CreateElement(xmlNodeName));
                foreach (Point pnt in list)
                {
                    XmlElement pointEl = xDoc.CreateElement("Point");
                    el.AppendChild(pointEl);
                    XmlElement sel = xDoc.CreateElement("X");
                    // Current-culture ToString can write a comma decimal; Load turns commas back
                    // into points before parsing.
                    sel.InnerText = pnt.X.ToString();
                    pointEl.AppendChild(sel);
                    sel = xDoc.CreateElement("Y");
                    sel.InnerText = pnt.Y.ToString();
                    pointEl.AppendChild(sel);
                }
                xmlNodeName = "Low";
            }
        }


        /// <summary>
        /// Restores settings, falling back to the constructor defaults for missing elements. It
        /// then rebuilds both borders from the High and Low lists; the logical lists are not read.
        /// Points, ellipses and lines are appended to the current lists. Any exception, such as a
        /// non-numeric setting making Convert throw, is shown in a message box, and whatever was
        /// built before it remains.
        /// </summary>
        public void Load(XmlElement elDesigner)
        {
            try
            {
                if (elDesigner == null)
                {
                    MessageBox.Show("Got a missformated XML file.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                XmlElement elTitle = elDesigner["Title"];
                // Setters apply their range checks here too, so an out-of-range value in the file
                // keeps the current value.
                Title = elTitle != null ? elTitle.InnerText : "";

                XmlElement elNotes = elDesigner["Notes"];
                Notes = elNotes != null ? elNotes.InnerText : "";

                XmlElement elMaxBars = elDesigner["MaxBars"];
                MaxBars = Convert.ToInt32(elMaxBars != null ? elMaxBars.InnerText : "50");
                XmlElement elMinBars = elDesigner["MinBars"];
                MinBars = Convert.ToInt32(elMinBars != null ? elMinBars.InnerText : "10");

                XmlElement elFitnessThreshold = elDesigner["FitnessThreshold"];
                FitnessThreshold = Convert.ToDouble(elFitnessThreshold != null ? elFitnessThreshold.InnerText : "0.3");

                XmlElement elBreakoutErrorThreshold = elDesigner["BreakoutErrorThreshold"];
                BreakoutErrorThreshold = Convert.ToDouble(elBreakoutErrorThreshold != null ? elBreakoutErrorThreshold.InnerText : "0.3");
                XmlElement elPointBreakoutErrorThreshold = elDesigner["PointBreakoutErrorThreshold"];
                PointBreakoutErrorThreshold = Convert.ToDouble(elPointBreakoutErrorThreshold != null ? elPointBreakoutErrorThreshold.InnerText : "0.25");

                XmlElement elChannelError = elDesigner["ChannelError"];
                ChannelError = Convert.ToDouble(elChannelError != null ? elChannelError.InnerText : "0.3");

                XmlElement elPointError = elDesigner["PointError"];
                PointError = Convert.ToDouble(elPointError != null ? elPointError.InnerText : "0.2");

                // Positions the grid for the current size, reusing existing grid lines and labels.
                PaintGrid();
                foreach (string PartTag in new[] { "High", "Low" })
                {
                    XmlElement elPart = elDesigner[PartTag];
                    if (elPart == null)
                        continue;

                    // One loop handles both borders. The tag picks the point list, ellipse list
                    // and colour mode.
                    List<Point> NodesList = PartTag == "High" ? Upper : Lower;
                    List<Ellipse> SelList = PartTag == "High" ? UpperSel : LowerSel;
                    DrawingModeType currDrawingMode = PartTag == "High" ? DrawingModeType.Upper : DrawingModeType.Lower;

                    //Process Points
                    int idx = 0;
                    // A child without both X and Y is skipped. Because idx only grows for stored
                    // points, each ellipse's Tag still equals its point's index.
                    foreach (XmlNode node in elPart.ChildNodes)
                    {
                        XmlElement elX = node["X"];
                        XmlElement elY = node["Y"];
                        if (elX == null || elY == null)
                            continue;

                        // For example, "0,25" becomes "0.25" and parses to 0.25 whatever the
                        // machine's culture is.
                        var pnt = new Point(Convert.ToDouble(elX.InnerText.Replace(',', '.'), CultureInfo.InvariantCulture), Convert.ToDouble(elY.InnerText.Replace(',', '.'), CultureInfo.InvariantCulture));
                        NodesList.Add(pnt);

                        // Fractions are turned into pixels at the current size. If the control has
                        // no size yet, everything lands at 0 until G_SizeChanged calls PaintLines.
                        Ellipse elip = CreateEllipse(GetX(pnt.X), GetY(pnt.Y), currDrawingMode);
                        // Loaded ellipses get drag handlers at once, unlike drawn ones, which only
                        // get them when both borders are finished.
                        elip.MouseDown += SelEllipse_OnMouseDown;
                        elip.MouseUp += SelEllipse_OnMouseUp;
                        elip.MouseMove += SelEllipse_OnMouseMove;
                        elip.Cursor = Cursors.Hand;

                        //save index for drag & drop
                        elip.Tag = idx++;
                        SelList.Add(elip);
                    }

                    //Process Lines
                    List<Line> lst = (PartTag == "High" ? UpperLines : LowerLines);
                    idx = 0;

                    // n points give n - 1 lines, which keeps line i between points i and i + 1.
                    for (; idx < NodesList.Count - 1; idx++)
                    {
                        Line line = CreateLine(GetX(NodesList[idx].X), GetY(NodesList[idx].Y),
                                              GetX(NodesList[idx + 1].X), GetY(NodesList[idx + 1].Y), currDrawingMode);
                        lst.Add(line);

                    }
                }

                //Draw Flags
                m_bTopDrawn = m_bBottomDrawn = true;
                CreatePolygons(DrawingModeType.Lower);
                CreatePolygons(DrawingModeType.Upper);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #endregion

        #region Helpers

        /// <summary>
        /// Exchanges two values; GetAngle uses it to order its coordinates.
        /// </summary>
        private static void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

        /// <summary>
        /// Prepares for drawing
        /// </summary>
        private void StartDraw()
        {
            // Zeroing the start makes UserControl_MouseMove ignore movement until the first click
            // stores a point.
            startX = startY = 0;
            CurrentLine = null;
        }

        /// <summary>
        /// Each coordinate pair is ordered on its own, so both differences are non-negative and the
        /// result lies between 0 and 89 whatever the direction. For example, (100,200)-(200,100)
        /// gives atan(100/100.01) ≈ 44.997°, which is cast to 44. Adding 0.01 keeps a vertical
        /// segment from dividing by zero: a 100 px vertical gives 89.
        /// </summary>
        private static int GetAngle(double X1, double X2, double Y1, double Y2)
        {
            if (X1 < X2)
                Swap(ref X1, ref X2);
            if (Y1 < Y2)
                Swap(ref Y1, ref Y2);

            return (int)(Math.Atan((Y1 - Y2) / (X1 - X2 + 0.01)) * 180.0 / Math.PI);
        }

        #region Getters
        /// <summary>
        /// Selects all points available and finds MinY for full pattern
        /// </summary>
        private double MinY
        {
            // The bounds work on fractions and span both borders. Each throws if either list is
            // empty.
            get { return new double[] { Upper.Min(p => p.Y), Lower.Min(p => p.Y) }.Min(); }
        }

        /// <summary>
        /// Selects all points available and finds MaxY for full pattern
        /// </summary>
        private double MaxY
        {
            get { return new double[] { Upper.Max(p => p.Y), Lower.Max(p => p.Y) }.Max(); }
        }

        /// <summary>
        /// Selects all points available and finds MinX for full pattern
        /// </summary>
        private double MinX
        {
            get { return new double[] { Upper.Min(p => p.X), Lower.Min(p => p.X) }.Min(); }
        }

        /// <summary>
        /// Selects all points available and finds MaxX for full pattern
        /// </summary>
        private double MaxX
        {
            get { return new double[] { Upper.Max(p => p.X), Lower.Max(p => p.X) }.Max(); }
        }

        /// <summary>
        /// True once a right click finished that border or Load ran. Clear resets them to false.
        /// </summary>
        public bool BottomDrawn { get { return m_bBottomDrawn; } }
        public bool TopDrawn { get { return m_bTopDrawn; } }

        /// <summary>
        /// Pixel to fraction: 150 on a width of 600 gives 0.25. GetX and GetY below do the reverse.
        /// </summary>
        private double GetPctX(double X)
        {
            return X / ActualWidth;
        }

        private double GetPctY(double Y)
        {
            return Y / ActualHeight;
        }

        private double GetX(double Pct)
        {
            return Pct * ActualWidth;
        }

        private double GetY(double Pct)
        {
            return Pct * ActualHeight;
        }
        #endregion

        /// <summary>
        /// Stores the clicked pixel position as fractions in the active border. The pending
        /// CurrentLine is added with it, so the line list grows in step. Nothing is stored when the
        /// mode is None.
        /// </summary>
        private void SavePoint(double X, double Y)
        {
            switch (m_drawingMode)
            {
                case DrawingModeType.Lower:
                    Lower.Add(new Point(GetPctX(X), GetPctY(Y)));
                    if (CurrentLine != null)
                        LowerLines.Add(CurrentLine);
                    break;

                case DrawingModeType.Upper:
                    Upper.Add(new Point(GetPctX(X), GetPctY(Y)));
                    if (CurrentLine != null)
                        UpperLines.Add(CurrentLine);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// The start colour is at the centre and the end colour at the rim; selection ellipses use
        /// it to fade from white to the border's colour.
        /// </summary>
        public static RadialGradientBrush CreateFadeRadialBrush(Color lColorStartFill, Color lColorEndFill)
        {
            var lBrush = new RadialGradientBrush();
            var gsc = new GradientStop {Color = lColorStartFill, Offset = 0.0};
            lBrush.GradientStops.Add(gsc);
            var gec = new GradientStop {Color = lColorEndFill, Offset = 1};
            lBrush.GradientStops.Add(gec);
            return lBrush;
        }

        /// <summary>
        /// Tests whether segment (x1,y1)-(x2,y2) meets segment (x3,y3)-(x4,y4). Bounding boxes that
        /// do not overlap rule out a crossing first. Each pair of cross products then shows which
        /// side of one segment the other's ends lie on, and a positive product means both ends are
        /// on the same side. Touching counts as crossing, because a product of zero passes. For
        /// example, (0,0)-(2,2) and (0,2)-(2,0) give d1*d2 = -16 and d3*d4 = -16, so they cross.
        /// Any consistent units work, pixels or fractions.
        /// </summary>
        private static bool HasIntersection(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
        {
            if (!(Math.Max(x1, x2) >= Math.Min(x3, x4) && Math.Max(x3, x4) >= Math.Min(x1, x2) && Math.Max(y1, y2) >= Math.Min(y3, y4) && Math.Max(y3, y4) >= Math.Min(y1, y2)))
            {
                return false;
            }

            double d1 = (x2 - x1) * (y3 - y1) - (x3 - x1) * (y2 - y1);
            double d2 = (x2 - x1) * (y4 - y1) - (x4 - x1) * (y2 - y1);
            if (d1 * d2 > 0)
            {
                return false;
            }

            double d3 = (x4 - x3) * (y1 - y3) - (x1 - x3) * (y4 - y3);
            double d4 = (x4 - x3) * (y2 - y3) - (x2 - x3) * (y4 - y3);
            return d3 * d4 <= 0;
        }

        #region Drawing methods

        /// <summary>
        /// Prepares Y grid lines and labels that define price distances
        /// </summary>
        private void PaintGrid()
        {
            // Ten equal bands. For a height of 400, step is 40, so lines sit at 40..360 and there
            // are none on the top or bottom edge.
            double step = ActualHeight / YSteps;

            double pos = 0;
            for (int i = 0; i < YSteps - 1; i++)
            {
                pos += step;
                Line line;
                // Existing lines and labels are reused, so a resize only moves them.
                if (i < YLines.Count)
                    line = YLines[i];
                else
                {
                    line = new Line {Stroke = new SolidColorBrush(Colors.Silver), StrokeThickness = 1};
                    G.Children.Add(line);
                    YLines.Add(line);
                }

                line.X1 = 0;
                line.Y1 = line.Y2 = pos;
                line.X2 = ActualWidth;
            }

            //Y Labels
            pos = 0;
            for (int i = -1; i < YSteps - 1; i++)
            {
                TextBlock label;
                if (i + 1 < YText.Count)
                    label = YText[i + 1];
                else
                {
                    // Text is set only when a label is created. i = -1 gives "100%" at the top and
                    // i = 8 gives "10%" at 9*step. Labels sit 30 px from the right edge.
                    label = new TextBlock {Text = (100 - ((i + 1) * YSteps)) + "%"};
                    G.Children.Add(label);
                    YText.Add(label);
                }
                label.SetValue(Canvas.TopProperty, pos);
                label.SetValue(Canvas.LeftProperty, ActualWidth - 30);
                pos += step;
            }
        }

        /// <summary>
        /// Paints lines and selection ellipses
        /// </summary>
        private void PaintLines()
        {
            // Recomputes pixel positions from the stored fractions after a resize or a drag. The
            // loop places each line and every ellipse but the last; the last ellipse is placed
            // after the loop, where idx equals Count - 1. It relies on the line list having at
            // least Count - 1 items and the ellipse list Count items. CurrentLine is not moved
            // here.
            int idx = 0;
            for (; idx < Upper.Count - 1; idx++)
            {
                UpperLines[idx].X1 = GetX(Upper[idx].X);
                UpperLines[idx].Y1 = GetY(Upper[idx].Y);
                UpperLines[idx].X2 = GetX(Upper[idx + 1].X);
                UpperLines[idx].Y2 = GetY(Upper[idx + 1].Y);

                // Subtracting SelSize centres the 10 px ellipse on the point.
                UpperSel[idx].SetValue(Canvas.LeftProperty, GetX(Upper[idx].X) - SelSize);
                UpperSel[idx].SetValue(Canvas.TopProperty, GetY(Upper[idx].Y) - SelSize);
            }
            // With one point the loop does not run, so idx is 0 here and only that ellipse is
            // placed.
            if (UpperSel.Count > 0)
            {
                UpperSel[idx].SetValue(Canvas.LeftProperty, GetX(Upper[idx].X) - SelSize);
                UpperSel[idx].SetValue(Canvas.TopProperty, GetY(Upper[idx].Y) - SelSize);
            }

            idx = 0;
            for (; idx < Lower.Count - 1; idx++)
            {
                LowerLines[idx].X1 = GetX(Lower[idx].X);
                LowerLines[idx].Y1 = GetY(Lower[idx].Y);
                LowerLines[idx].X2 = GetX(Lower[idx + 1].X);
                LowerLines[idx].Y2 = GetY(Lower[idx + 1].Y);

                LowerSel[idx].SetValue(Canvas.LeftProperty, GetX(Lower[idx].X) - SelSize);
                LowerSel[idx].SetValue(Canvas.TopProperty, GetY(Lower[idx].Y) - SelSize);
            }
            if (LowerSel.Count > 0)
            {
                LowerSel[idx].SetValue(Canvas.LeftProperty, GetX(Lower[idx].X) - SelSize);
                LowerSel[idx].SetValue(Canvas.TopProperty, GetY(Lower[idx].Y) - SelSize);
            }
        }

        /// <summary>
        /// Logical rule #1: top (AND) bottom parts has the same start/end X values
        /// </summary>
        private void ScalePattern()
        {
            //Adjust resulting parts so that start/end X match
            //1. Correct bottom line
            double X = Upper[Upper.Count - 1].X;
            // Step 1 finds the lower segment that strictly straddles the upper border's last X. It
            // moves the segment's right point onto that X along the segment and drops every later
            // point, ellipse and line. If the lower border ends before that X, nothing is found
            // and step 2 trims the upper border instead. Because the straddle is strict, the two X
            // values differ and the slope below never divides by zero.
            for (int idx = 0; idx < Lower.Count - 1; idx++)
            {
                if (Lower[idx].X >= X || Lower[idx + 1].X <= X)
                    continue;

                //we found where the problem is, cut & correct
                double b = (Lower[idx].Y - Lower[idx + 1].Y) / (Lower[idx].X - Lower[idx + 1].X);
                double a = Lower[idx].Y - b * Lower[idx].X;

                Lower[idx + 1] = new Point(Upper[Upper.Count - 1].X, b * X + a);

                //remove extra points and lines
                Lower.RemoveRange(idx + 2, Lower.Count - (idx + 2));
                // The kept ellipse moves to the cut point; the ellipses after it leave G and the
                // list.
                LowerSel[idx + 1].SetValue(Canvas.LeftProperty, GetX(Lower[idx + 1].X) - SelSize);
                LowerSel[idx + 1].SetValue(Canvas.TopProperty, GetY(Lower[idx + 1].Y) - SelSize);

                for (int j = idx + 2; j < LowerSel.Count; j++)
                    G.Children.Remove(LowerSel[j]);
                LowerSel.RemoveRange(idx + 2, LowerSel.Count - (idx + 2));

                // Lines from idx + 1 on are dropped, so the line count again equals the point
                // count minus one, and the last kept line is cut short below.
                for (int j = idx + 1; j < LowerLines.Count; j++)
                    G.Children.Remove(LowerLines[j]);
                LowerLines.RemoveRange(idx + 1, LowerLines.Count - (idx + 1));

                //correct last line
                LowerLines[idx].X2 = GetX(Lower[idx + 1].X);
                LowerLines[idx].Y2 = GetY(Lower[idx + 1].Y);

                break;
            }

            //2. Correct top line
            X = Lower[Lower.Count - 1].X;
            // X is read after step 1. If step 1 already cut the lower border at the upper border's
            // end, no upper segment strictly straddles it and this loop changes nothing.
            for (int idx = 0; idx < Upper.Count - 1; idx++)
            {
                if (Upper[idx].X >= X || Upper[idx + 1].X <= X)
                    continue;

                //we found where the problem is, cut & correct
                double b = (Upper[idx].Y - Upper[idx + 1].Y) / (Upper[idx].X - Upper[idx + 1].X);
                double a = Upper[idx].Y - b * Upper[idx].X;

                Upper[idx + 1] = new Point(Lower[Lower.Count - 1].X, b * X + a);

                //remove extra points and lines
                Upper.RemoveRange(idx + 2, Upper.Count - (idx + 2));
                UpperSel[idx + 1].SetValue(Canvas.LeftProperty, GetX(Upper[idx + 1].X) - SelSize);
                UpperSel[idx + 1].SetValue(Canvas.TopProperty, GetY(Upper[idx + 1].Y) - SelSize);

                for (int j = idx + 2; j < UpperSel.Count; j++)
                    G.Children.Remove(UpperSel[j]);
                UpperSel.RemoveRange(idx + 2, UpperSel.Count - (idx + 2));

                for (int j = idx + 1; j < UpperLines.Count; j++)
                    G.Children.Remove(UpperLines[j]);
                UpperLines.RemoveRange(idx + 1, UpperLines.Count - (idx + 1));

                //correct last line
                UpperLines[idx].X2 = GetX(Upper[idx + 1].X);
                UpperLines[idx].Y2 = GetY(Upper[idx + 1].Y);

                break;
            }

            //Adjust 
            for (int idx = 0; idx < Lower.Count - 1; idx++)
            {
                // Step 3 does the same on the left. The lower segment that straddles the upper
                // border's first X has its left point moved onto that X, and the points before it
                // are removed, so that point becomes index 0. For example, upper starting at 0.3
                // with lower X values 0.1, 0.2, 0.5 gives idx 1: Lower[1] moves to X 0.3 and
                // Lower[0] is dropped.
                if (Lower[idx].X >= Upper[0].X || Lower[idx + 1].X <= Upper[0].X)
                    continue;

                //we found where the problem is, cut & correct
                double b = (Lower[idx].Y - Lower[idx + 1].Y) / (Lower[idx].X - Lower[idx + 1].X);
                double a = Lower[idx].Y - b * Lower[idx].X;

                Lower[idx] = new Point(Upper[0].X, b * Upper[0].X + a);

                //remove extra points and lines
                Lower.RemoveRange(0, idx);
                // LowerSel still has its old indices here, because its RemoveRange comes later,
                // while Lower[0] is already the moved point.
                LowerSel[idx].SetValue(Canvas.LeftProperty, GetX(Lower[0].X) - SelSize);
                LowerSel[idx].SetValue(Canvas.TopProperty, GetY(Lower[0].Y) - SelSize);

                for (int j = 0; j < idx; j++)
                    G.Children.Remove(LowerSel[j]);
                LowerSel.RemoveRange(0, idx);

                // The first idx lines are removed, so LowerLines[0] is the former LowerLines[idx],
                // and its start is moved to the new first point.
                for (int j = 0; j < idx; j++)
                    G.Children.Remove(LowerLines[j]);
                LowerLines.RemoveRange(0, idx);

                //correct last line
                LowerLines[0].X1 = GetX(Lower[0].X);
                LowerLines[0].Y1 = GetY(Lower[0].Y);

                break;
            }

            for (int idx = 0; idx < Upper.Count - 1; idx++)
            {
                // Step 4 mirrors step 3 for the upper border against the lower border's possibly
                // trimmed first X. The negated test is the same strict straddle.
                if (!(Upper[idx].X < Lower[0].X) || !(Upper[idx + 1].X > Lower[0].X))
                    continue;

                //we found where the problem is, cut & correct
                double b = (Upper[idx].Y - Upper[idx + 1].Y) / (Upper[idx].X - Upper[idx + 1].X);
                double a = Upper[idx].Y - b * Upper[idx].X;

                Upper[idx] = new Point(Lower[0].X, b * Lower[0].X + a);

                //remove extra points and lines
                Upper.RemoveRange(0, idx);

                UpperSel[idx].SetValue(Canvas.LeftProperty, GetX(Upper[0].X) - SelSize);
                UpperSel[idx].SetValue(Canvas.TopProperty, GetY(Upper[0].Y) - SelSize);

                for (int j = 0; j < idx; j++)
                    G.Children.Remove(UpperSel[j]);
                UpperSel.RemoveRange(0, idx);

                for (int j = 0; j < idx; j++)
                    G.Children.Remove(UpperLines[j]);
                UpperLines.RemoveRange(0, idx);

                //correct last line
                UpperLines[0].X1 = GetX(Upper[0].X);
                UpperLines[0].Y1 = GetY(Upper[0].Y);

                break;
            }

            //reassign tags
            for (int j = 0; j < UpperSel.Count; j++)
                UpperSel[j].Tag = j;

            for (int j = 0; j < LowerSel.Count; j++)
                LowerSel[j].Tag = j;

        }

        /// <summary>
        /// Creates polygons from Lower(space below pattern is painted with green color) and Upper(red color)
        /// if appropriate.
        /// </summary>
        private void CreatePolygons(DrawingModeType drawingMode)
        {
            //the lower polygon
            if (drawingMode == DrawingModeType.Lower)
            {
                // The old polygon is removed before a new one is built, so repeated calls from
                // resizes, drags and loads never stack shapes.
                if (PolygonLow != null)
                {
                    G.Children.Remove(PolygonLow);
                    PolygonLow = null;
                }

                // Built only for a finished border, and it expects Lower to hold at least one
                // point.
                if (m_bBottomDrawn)
                {
                    // Vertices at the bottom edge under the first and last points close the shape
                    // below the border. For example, pixels (50,200) and (150,250) at height 400
                    // give (50,400), (50,200), (150,250), (150,400).
                    PointCollection pts = new PointCollection(Lower.Count + 2)
                                          {
                                              new Point(GetX(Lower[0].X), this.ActualHeight)
                                          };
                    foreach (Point point in Lower)
                        pts.Add(new Point(GetX(point.X), GetY(point.Y)));
                    pts.Add(new Point(GetX(Lower[Lower.Count - 1].X), this.ActualHeight));

                    PolygonLow = new Polygon
                    {
                        Fill = Brushes.Green,
                        Opacity = 0.1,
                        Points = pts
                    };
                    G.Children.Add(PolygonLow);
                }
            }

            //the upper polygon
            if (drawingMode != DrawingModeType.Upper)
                return;

            // A call for Lower has returned above, so this part runs only for Upper. The old
            // polygon is likewise removed before rebuilding.
            if (PolygonHigh != null)
            {
                G.Children.Remove(PolygonHigh);
                PolygonHigh = null;
            }

            if (m_bTopDrawn)
            {
                // The braces after this statement are a plain block, not an initializer, because
                // the statement ends with a semicolon. The closing vertices sit on the top edge at
                // Y 0.
                PointCollection pts = new PointCollection(Upper.Count + 2);
				{
					pts.Add(new Point(GetX(Upper[0].X), 0));
					foreach (Point point in Upper)
						pts.Add(new Point(GetX(point.X), GetY(point.Y)));
					pts.Add(new Point(GetX(Upper[Upper.Count - 1].X), 0));
				}

                // Red at 0.1 opacity, like the green lower area, so the grid and lines stay
                // visible through it.
                PolygonHigh = new Polygon {
					Fill = Brushes.Red,
					Opacity = 0.1,
					Points = pts
				};
                G.Children.Add(PolygonHigh);
            }
        }

        /// <summary>
        /// Creates a new ellipse in canvas
        /// </summary>
        private Ellipse CreateEllipse(double X, double Y, DrawingModeType drawingMode)
        {
            // The left and top are offset by SelSize so the 10 px ellipse is centred on (X, Y).
            // ZIndex 5 keeps it above lines and polygons added later, so it still gets mouse
            // clicks.
            var elip = new Ellipse();
            elip.SetValue(Canvas.LeftProperty, X - SelSize);
            elip.SetValue(Canvas.TopProperty, Y - SelSize);
            elip.Width = 10;
            elip.Height = 10;
            elip.Stroke = Brushes.Transparent;
            // Handles fade from white to the border's colour: green for Lower and red otherwise.
            elip.Fill = CreateFadeRadialBrush(Colors.White, drawingMode == DrawingModeType.Lower ? Colors.Green : Colors.Red);
            elip.SetValue(Panel.ZIndexProperty, 5);
            G.Children.Add(elip);
            return elip;
        }

        /// <summary>
        /// Creates a new line in canvas
        /// </summary>
        private Line CreateLine(double X1, double Y1, double X2, double Y2, DrawingModeType drawingMode)
        {
            // Takes pixel coordinates, uses green for the lower border and red otherwise, and adds
            // the line to G immediately.
            var line = new Line { X1 = X1, X2 = X2, Y1 = Y1, Y2 = Y2, Stroke = drawingMode == DrawingModeType.Lower ? Brushes.Green : Brushes.Red, StrokeThickness = 2 };
            G.Children.Add(line);
            return line;
        }

        /// <summary>
        /// Each button release in a drawing mode stores one point. A right release stores the last
        /// point and finishes the border.
        /// </summary>
        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (m_drawingMode == DrawingModeType.None)
                return;

            //if drawing Low pattern verify it starts from High Pattern by Y 
            //or reverse - verify
            //logical rules:
            //"Initial point of "Low Pattern" can't be above "High Pattern";
            //"Initial point of "High Pattern" can't be below "Low Pattern";

            Point posCurr = e.GetPosition(G);

            if (m_drawingMode == DrawingModeType.Lower)
            {
                // The first lower point is rejected if the vertical segment from the click down to
                // the bottom edge crosses any upper line, which means the click is above the upper
                // border. For example, with an upper line across y = 100 px, a click at y = 50 is
                // refused. Later points are guarded by UserControl_MouseMove instead.
                if (Lower.Count == 0)
                {
                    Point bottomLeftPoint = new Point(posCurr.X, ActualHeight);

                    foreach (Line line in UpperLines)
                    {
                        if (!
                             HasIntersection(
                                 line.X1, line.Y1, line.X2, line.Y2,
                                 posCurr.X, posCurr.Y, bottomLeftPoint.X, bottomLeftPoint.Y)
                           )
                            continue;

                        MessageBox.Show("Initial point for bottom line can't be above high border.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
            }
            //like wise with high pattern (just reverse)
            else if (m_drawingMode == DrawingModeType.Upper && Upper.Count == 0)
            {
                // For the first upper point, the vertical segment runs up to the top edge, and a
                // crossing with a lower line means the click is below the lower border.
                Point topLeftPoint = new Point(posCurr.X, 0);

                foreach (Line line in LowerLines)
                {
                    if (!HasIntersection(line.X1, line.Y1, line.X2, line.Y2,
                                         posCurr.X, posCurr.Y, topLeftPoint.X, topLeftPoint.Y)
                        )
                        continue;

                    MessageBox.Show("Initial point for top line can't be below low border.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            #region New point is clicked

            // After the first point, the click is taken where UserControl_MouseMove last let the
            // line end, so a click past its checks is not stored.
            if (CurrentLine != null)
                posCurr = new Point(CurrentLine.X2, CurrentLine.Y2);

            //Store start pos for future references
            startX = posCurr.X;
            startY = posCurr.Y;

            //Save Point
            SavePoint(startX, startY);

            //Create a line from the last last saved line - to reference - otherwise it will go all way top
            CurrentLine = CreateLine(startX, startY, startX, startY, m_drawingMode);

            //Create ellipse around point too
            Ellipse newElip = CreateEllipse(posCurr.X, posCurr.Y, m_drawingMode);
            // The count before Add is the new ellipse's index, which SelEllipse_OnMouseDown later
            // reads from Tag.
            switch (m_drawingMode)
            {
                case DrawingModeType.Upper: newElip.Tag = UpperSel.Count; UpperSel.Add(newElip); break;
                case DrawingModeType.Lower: newElip.Tag = LowerSel.Count; LowerSel.Add(newElip); break;
            }
            #endregion

            #region Drawing new part is Done / Right Mouse Button
            // The right click has already stored its point above, so the finishing click is the
            // border's last point.
            if (e.ChangedButton == MouseButton.Right)
            {
                switch (m_drawingMode)
                {
                    case DrawingModeType.Lower:
                        m_bBottomDrawn = true;
                        if (OnBottomPartDrawn != null)
                            OnBottomPartDrawn(this, true);
                        break;

                    case DrawingModeType.Upper:
                        m_bTopDrawn = true;
                        if (OnTopPartDrawn != null)
                            OnTopPartDrawn(this, true);
                        break;
                }

                // The shading is built while m_drawingMode still names the finished border, before
                // the mode is reset to None.
                CreatePolygons(m_drawingMode);
                DrawingMode = DrawingModeType.None;

                // The setter returns early for None, so the start, the pending line and the cursor
                // are reset here.
                startX = startY = 0;
                CurrentLine = null;
                Cursor = Cursors.Arrow;

                //add drag & drop points for user to edit/update/change pattern
                if (BottomDrawn && TopDrawn)
                {
                    #region Upper Side
                    // Handles are attached only once both borders exist, because dragging tests
                    // against the opposite border's lines and uses its points for limits.
                    foreach (Ellipse elip in UpperSel)
                    {
                        elip.Cursor = Cursors.Hand;
                        elip.MouseDown += SelEllipse_OnMouseDown;
                        elip.MouseMove += SelEllipse_OnMouseMove;
                        elip.MouseUp += SelEllipse_OnMouseUp;
                    }
                    #endregion

                    #region Lower Side
                    foreach (Ellipse elip in LowerSel)
                    {
                        elip.Cursor = Cursors.Hand;
                        elip.MouseDown += SelEllipse_OnMouseDown;
                        elip.MouseMove += SelEllipse_OnMouseMove;
                        elip.MouseUp += SelEllipse_OnMouseUp;
                    }
                    #endregion
                }
            }
            #endregion
        }

        /// <summary>
        /// Selection ends - use new position of point
        /// </summary>
        private void SelEllipse_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Ellipse elip = (Ellipse)sender;
            // The point is stored from the last position that passed the bounds and crossing
            // checks in SelEllipse_OnMouseMove, not the release position. Polygons, grid and lines
            // are then rebuilt from the lists, and PaintLines snaps the ellipse to the stored point.
            Point pt = SelStartPos;
            // Releasing capture lets other elements receive the mouse again.
            SelMoveStarted = false;
            elip.ReleaseMouseCapture();

            //Update Point
            SelPoints[SelIndex] = new Point(GetPctX(pt.X), GetPctY(pt.Y));

            //Reset polygons
            CreatePolygons(DrawingModeType.Lower);
            // Both shaded areas are rebuilt because only their polygons include the moved point.
            CreatePolygons(DrawingModeType.Upper);

            //Reset Grid 
            PaintGrid();

            //Update Lines
            PaintLines();
        }

        /// <summary>
        /// Move point
        /// </summary>
        private void SelEllipse_OnMouseMove(object sender, MouseEventArgs e)
        {
            // The ellipse keeps getting moves while it holds capture, even when the cursor leaves
            // it.
            if (!SelMoveStarted)
                return;

            // Pixels on G. A position outside the X limits or across the opposite border is
            // ignored, so the ellipse stays at its last accepted place.
            Point pt = e.GetPosition(G);
            var elip = (Ellipse)sender;
            //if out of bounds
            if (pt.X < SelMinX || pt.X > SelMaxX)
                return;

            //if out of line bounds -  if crossing an opposite line
            foreach (Line line in SelLinesDoNotCross)
                if (HasIntersection(line.X1, line.Y1, line.X2, line.Y2, SelStartCheck.X, SelStartCheck.Y, pt.X, pt.Y))
                    return;

            // The neighbouring segments follow the point: the left one by its end and the right
            // one by its start.
            if (SelLeftLine != null)
            {
                SelLeftLine.X2 = pt.X;
                SelLeftLine.Y2 = pt.Y;
            }

            if (SelRightLine != null)
            {
                SelRightLine.X1 = pt.X;
                SelRightLine.Y1 = pt.Y;
            }

            // The ellipse is shifted by the change since the last accepted position rather than
            // placed at the cursor, which keeps the cursor's offset inside the ellipse. For
            // example, a move from (100,100) to (110,95) adds 10 to Left and -5 to Top.
            elip.SetValue(Canvas.LeftProperty, (double)elip.GetValue(Canvas.LeftProperty) - (SelStartPos.X - pt.X));
            elip.SetValue(Canvas.TopProperty, (double)elip.GetValue(Canvas.TopProperty) - (SelStartPos.Y - pt.Y));
            SelStartPos = pt;

        }

        /// <summary>
        /// Selection start
        /// </summary>
        private void SelEllipse_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Finds the border the ellipse belongs to and sets the drag limits. X must stay
            // between the neighbouring points in pixels. The first point stops SelSize px from the
            // left, the last at ActualWidth - SelSize.
            Ellipse elip = (Ellipse)sender;
            // The ellipse is matched by reference, first against the upper list and then the lower
            // one; an ellipse in neither list starts no drag.
            bool found = false;

            //get index of ellipse we are moving
            SelIndex = (int)elip.Tag;

            // Pixel position of the press. Moves are measured from here.
            SelStartPos = e.GetPosition(G);
            // Stays (0,0) when the point has no neighbour on either side.
            SelStartCheck = new Point(0, 0);

            foreach (Ellipse elem in UpperSel)
                if (elem == elip)
                {
                    found = true;
                    SelPoints = Upper;
                    SelLinesDoNotCross = LowerLines;
                    SelMinX = SelIndex == 0 ? SelSize : GetX(Upper[SelIndex - 1].X);
                    SelMaxX = SelIndex == Upper.Count - 1 ? ActualWidth - SelSize : GetX(Upper[SelIndex + 1].X);
                    SelLeftLine = SelIndex == 0 ? null : UpperLines[SelIndex - 1];
                    // The last point's index equals the line count, so it has no right segment.
                    SelRightLine = SelIndex == UpperLines.Count ? null : UpperLines[SelIndex];
                }

            if (!found)
                foreach (Ellipse elem in LowerSel)
                    if (elem == elip)
                    {
                        found = true;
                        SelPoints = Lower;
                        SelLinesDoNotCross = UpperLines;
                        SelMinX = SelIndex == 0 ? SelSize : GetX(Lower[SelIndex - 1].X);
                        SelMaxX = SelIndex == Lower.Count - 1 ? ActualWidth - SelSize : GetX(Lower[SelIndex + 1].X);
                        SelLeftLine = SelIndex == 0 ? null : LowerLines[SelIndex - 1];
                        SelRightLine = SelIndex == LowerLines.Count ? null : LowerLines[SelIndex];
                    }

            if (!found)
                return;

            // The anchor is the left neighbour, the start of the left segment. Only the first
            // point falls back to the right neighbour.
            if (SelLeftLine != null)
                SelStartCheck = new Point(SelLeftLine.X1, SelLeftLine.Y1);

            if (SelRightLine != null && SelLeftLine == null)
                SelStartCheck = new Point(SelRightLine.X2, SelRightLine.Y2);


            // Capture keeps moves arriving while the cursor runs ahead of the ellipse.
            elip.CaptureMouse();
            SelMoveStarted = true;

        }

        /// <summary>
        /// While drawing, stretches CurrentLine to the cursor unless the move goes left of the
        /// segment's start or would cross the other border, and then reports the segment's angle.
        /// </summary>
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            //display angle
            //if pattern is finished OR none of the modes are set then exit
            if (m_drawingMode == DrawingModeType.None)
                return;

            // Before the first click the start is zero. A click exactly at pixel 0 in X or Y also
            // leaves this check true, so the segment does not follow the mouse.
            if (m_drawingMode == DrawingModeType.None || startX == 0 || startY == 0 || CurrentLine == null)
                return;

            Point posCurr = e.GetPosition(G);
            //we can go left, 
            if (posCurr.X < CurrentLine.X1)
                return;

            // The test runs in fractions, because the point lists hold fractions, so CurrentLine's
            // pixel start is converted back to match.
            double XP = GetPctX(posCurr.X);
            double YP = GetPctY(posCurr.Y);
            //but should not cross
            switch (m_drawingMode)
            {
                //Prevent LOW cross HIGH and vice versa
                case DrawingModeType.Upper:
                    // Every stored lower segment is checked. With fewer than two lower points,
                    // nothing blocks the move.
                    for (int idx = 0; idx < Lower.Count - 1; idx++)
                    {
                        if (HasIntersection(Lower[idx].X, Lower[idx].Y, Lower[idx + 1].X, Lower[idx + 1].Y, GetPctX(CurrentLine.X1), GetPctY(CurrentLine.Y1), XP, YP))
                            return;
                    }
                    break;

                case DrawingModeType.Lower:
                    for (int idx = 0; idx < Upper.Count - 1; idx++)
                    {
                        if (!HasIntersection(Upper[idx].X, Upper[idx].Y, Upper[idx + 1].X, Upper[idx + 1].Y, GetPctX(CurrentLine.X1), GetPctY(CurrentLine.Y1), XP, YP))
                            continue;
                        return;
                    }
                    break;
            }

            //no obstacles - the way is open
            CurrentLine.X2 = posCurr.X;
            // Only accepted positions reach here, so CurrentLine's end is always a spot that
            // passed the checks; UserControl_MouseUp takes the next point from it.
            CurrentLine.Y2 = posCurr.Y;

            // The angle runs from the segment's start to the accepted cursor position, as computed
            // by GetAngle.
            if (OnAngleChanged != null)
                OnAngleChanged(this, GetAngle(CurrentLine.X1, posCurr.X, CurrentLine.Y1, posCurr.Y));
        }

        /// <summary>
        /// Every position is derived from fractions, so a resize redraws the shading, the grid, the
        /// lines and the handles at the new size.
        /// </summary>
        private void G_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //Reset polygons
            CreatePolygons(DrawingModeType.Lower);
            CreatePolygons(DrawingModeType.Upper);

            //Reset Grid 
            PaintGrid();

            //Update Lines
            PaintLines();
        }
        #endregion

        /// <summary>
        /// Upper and Lower pick the border being drawn, and None stops drawing. The shown code
        /// compares names only, not the numbers.
        /// </summary>
        public enum DrawingModeType : int
        {
            Upper = 0,
            Lower = 1,
            None = 2
        }
    }
}
