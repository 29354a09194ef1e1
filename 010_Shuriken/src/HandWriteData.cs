/*
 * Converts handwriting between two XML shapes: it parses a document of Screen and Object elements
 * into a list of OneStroke records, and it writes those strokes out as a Sheet document with an
 * offset, objects, an empty groups section and an order list. Read fills StrokeData through
 * OneStroke.Read, then works out the centre of all strokes (X, Y) and the first point of the first
 * stroke (StartX, StartY). Write groups consecutive strokes with equal colour, thickness,
 * transparency and type into one Object. ObjectIDList carries the ids of those objects from
 * WriteObjects to WriteOrder, so within one write the two must run in that order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using System.Text;

namespace Shuriken
{
    public class HandWriteData
    {
        #region メンバ変数・プロパティ

        /// <summary>
        /// Taken from the Screen element and written back as sizex and sizey; they stay 0 if no
        /// Screen element was read.
        /// </summary>
        private int ScreenWidth;
        private int ScreenHeight;
        private List<OneStroke> StrokeData;
        /// <summary>
        /// Holds one id per written Object, namely the id of the first stroke in each group.
        /// </summary>
        private List<int> ObjectIDList;

        /// <summary>
        /// Centre of the box around every stroke read so far, set by CalculateCenterXY at the end
        /// of each read.
        /// </summary>
        public int X { get; set; }
        public int Y { get; set; }
        /// <summary>
        /// First point of the first stroke, or -1 until a read finds one.
        /// </summary>
        public int StartX { get; set; }
        public int StartY { get; set; }



        #endregion

        #region ctor

        public HandWriteData()
        {
            StrokeData = new List<OneStroke>();
            ObjectIDList = new List<int>();

            StartX = -1;
            StartY = -1;
        }

        #endregion

        #region xml read, write

        /// <summary>
        /// Reading adds to the strokes already held, because nothing clears StrokeData, so a second
        /// call appends. Unlike the Stream overload, the start point is shifted by the top-left of
        /// the display chosen in the settings: point (100, 50) on a display whose bounds start at
        /// (1920, 0) gives (2020, 50). Only XmlException turns into false; any other exception,
        /// including one from the settings lookup or the display index, reaches the caller.
        /// </summary>
        public bool Read(string xmlData)
        {
            using ( XmlTextReader reader = new XmlTextReader(new StringReader(xmlData)))
            {
                // DTDs are skipped and no resolver is set, so nothing the document refers to
                // externally is fetched while parsing.
                reader.DtdProcessing = DtdProcessing.Ignore;
                reader.XmlResolver = null;
                try
                {
                    Read(reader);
                    if (StrokeData.Count > 0)
                    {
                        if ( StrokeData[0].StrokeData.Count > 0)
                        {
                            // ちらつき対策によるウィンドウ位置調整を加味
                            // リモートカーソルの移動先をマルチディスプレイ用に補正する
                            Settings opts = SettingsUtils.GetRegValues();
                            var bounds = Screen.AllScreens[opts.ScreenShareDisplayNo];
                            StartX = StrokeData[0].StrokeData[0].X + bounds.Bounds.Left;
                            StartY = StrokeData[0].StrokeData[0].Y + bounds.Bounds.Top;
                        }
                    }

                }
                catch (XmlException)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same as the string overload, except that the start point stays in document coordinates
        /// with no display offset. Disposing the reader also closes the input stream.
        /// </summary>
        public bool Read(Stream input)
        {
            using (XmlTextReader reader = new XmlTextReader(input))
            {
                reader.DtdProcessing = DtdProcessing.Ignore;
                reader.XmlResolver = null;
                try
                {
                    Read(reader);
                    if (StrokeData.Count > 0)
                    {
                        if (StrokeData[0].StrokeData.Count > 0)
                        {
                            StartX = StrokeData[0].StrokeData[0].X;
                            StartY = StrokeData[0].StrokeData[0].Y;
                        }
                    }

                }
                catch (XmlException)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Any exception while writing gives false; in either case the output stream is closed when
        /// the writer is disposed.
        /// </summary>
        public bool Write(Stream output)
        {
            using (XmlTextWriter writer = new XmlTextWriter(output, Encoding.GetEncoding("UTF-8")))
            {
                try
                {
                    Write(writer);
                }catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Walks every node of the document. An Object element hands the reader to OneStroke.Read,
        /// which consumes it up to the first closing Vectors tag, and the loop carries on from
        /// there; other elements, including the root, are skipped.
        /// </summary>
        private void Read(XmlTextReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "Screen":
                            if (reader.MoveToFirstAttribute())
                            {
                                do
                                {
                                    if (reader.Name == "width")
                                    {
                                        ScreenWidth = IntParse(reader.Value);
                                    }
                                    else if (reader.Name == "height")
                                    {
                                        ScreenHeight = IntParse(reader.Value);
                                    }
                                } while (reader.MoveToNextAttribute());
                            }
                            break;
                        case "Object":
                            {
                                OneStroke data = new OneStroke();
                                data.Read(reader);
                                StrokeData.Add(data);
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            CalculateCenterXY();
        }

        private void Write(XmlTextWriter writer)
        {
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument(true);
            writer.WriteStartElement("Sheet");
            writer.WriteAttributeString("Version", "1");
            writer.WriteAttributeString("sizex", ScreenWidth.ToString());
            writer.WriteAttributeString("sizey", ScreenHeight.ToString());
            // Propertiesは固定
            writer.WriteStartElement("Properties");
            writer.WriteStartElement("Offset");
            // ちらつき対策によるウィンドウ位置調整を加味
            int offsetX = 0;
            int offsetY = 0;
            // The offset is the top-left of the display chosen in the settings; if the settings
            // lookup or the display index throws, for example for an index past the number of
            // screens, the offset falls back to (0, 0) and the write goes on.
            try
            {
                var opts = SettingsUtils.GetRegValues();
                var bounds = Screen.AllScreens[opts.ScreenShareDisplayNo].Bounds;
                offsetX = bounds.X;
                offsetY = bounds.Y;
            }
            catch (Exception)
            {
                offsetX = 0;
                offsetY = 0;
            }
            writer.WriteAttributeString("x", offsetX.ToString());
            writer.WriteAttributeString("y", offsetY.ToString());
            writer.WriteEndElement();  //</Offset>
            writer.WriteEndElement();  //</Properties>

            WriteObjects(writer);

            WriteGroups(writer);

            WriteOrder(writer);

            writer.WriteEndElement();
            writer.WriteEndDocument();
        }


        private void WriteObjects(XmlTextWriter writer)
        {
            writer.WriteStartElement("Objects");
            // The Order section lists the ids of this write only.
            ObjectIDList.Clear();

            int start = 0;
            int i = 0;

            int counts = StrokeData.Count;
            while (i<counts)
            {
                int minX, minY;
                minX = minY = int.MaxValue;
                int maxX, maxY;
                maxX = maxY = int.MinValue;

                OneStroke stroke = StrokeData[i];
                // The first test compares stroke with itself, so each pass takes at least one
                // stroke and i always advances. Trace for strokes with attributes A, A, B: the
                // first pass takes indices 0 and 1 and stops at B, writing one Object; the second
                // pass starts at 2 and ends when i reaches the count.
                while (StrokeData[start].IsSameAttribute(stroke) == true)
                {
                    if (stroke.MinX < minX)
                    {
                        minX = stroke.MinX;
                    }
                    if (stroke.MaxX > maxX)
                    {
                        maxX = stroke.MaxX;
                    }
                    if (stroke.MinY < minY)
                    {
                        minY = stroke.MinY;
                    }
                    if (stroke.MaxY > maxY)
                    {
                        maxY = stroke.MaxY;
                    }

                    i++;
                    if (i >= counts)
                    {
                        break;
                    }
                    stroke = StrokeData[i];
                }
                // The object box is the union of the group's stroke boxes, and its centre uses
                // integer halving: x from 10 to 51 gives width 41 and centre 10 + 20 = 30.
                int objectWidth = maxX - minX;
                int objectHeight = maxY - minY;
                int objectCenterX = minX + (objectWidth / 2);
                int objectCenterY = minY + (objectHeight / 2);


                writer.WriteStartElement("Object");
                // Id, type, colour, thickness and transparency come from the first stroke of the
                // group; the other strokes add only their points and bounds.
                OneStroke data = StrokeData[start];
                WriteObjectAttribute(writer, data.ID, data.Type, objectCenterX, objectCenterY, objectWidth, objectHeight, data.Color, data.Thickness, data.Transparency);
                writer.WriteStartElement("Vectors");
                writer.WriteAttributeString("smoothing", "None");
                // Each stroke in the group becomes its own MoveTo/LineTo run inside the same
                // Vectors element.
                for (int j=start; j<i; j++)
                {
                    StrokeData[j].Write(writer);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();

                start = i;
            }
            writer.WriteEndElement();
        }

        private void WriteObjectAttribute(XmlTextWriter writer, int id, OneStroke.ObjectType type,
            int x, int y, int width, int height, int color, int thickness, int transparency)
        {
            // The ids are kept for WriteOrder.
            ObjectIDList.Add(id);

            writer.WriteAttributeString("id", id.ToString());
            writer.WriteAttributeString("type", ToString(type));
            writer.WriteAttributeString("x", x.ToString());
            writer.WriteAttributeString("y", y.ToString());
            writer.WriteAttributeString("rotation", "0");
            writer.WriteAttributeString("width", width.ToString());
            writer.WriteAttributeString("height", height.ToString());
            writer.WriteAttributeString("magnification_x", "100.0000%");
            writer.WriteAttributeString("magnification_y", "100.0000%");
            // Colour as at least six lowercase hex digits, so 255 gives "0000ff".
            writer.WriteAttributeString("linecolor", color.ToString("x6"));
            writer.WriteAttributeString("thickness", thickness.ToString());
            writer.WriteAttributeString("transparency", transparency.ToString());
            writer.WriteAttributeString("reverse", "False");
        }

        private void WriteGroups(XmlTextWriter writer)
        {
            // This section is always written empty.
            writer.WriteStartElement("Groups");

            writer.WriteEndElement();
        }

        private void WriteOrder (XmlTextWriter writer)
        {
            writer.WriteStartElement("Order");

            foreach (var id in ObjectIDList)
            {
                writer.WriteStartElement("Object");
                writer.WriteString(id.ToString());
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        #endregion

        #region Util

        /// <summary>
        /// Strokes with no points keep their sentinel bounds (MinX at int.MaxValue, MaxX at
        /// int.MinValue), so they never widen the box. Example: strokes spanning x 10..30 and
        /// 20..50 give width 40 and X = 30.
        /// </summary>
        void CalculateCenterXY()
        {
            int minX, minY;
            minX = minY = int.MaxValue;
            int maxX, maxY;
            maxX = maxY = int.MinValue;

            foreach (var data in StrokeData)
            {
                if (data.MinX < minX)
                {
                    minX = data.MinX;
                }
                if (data.MaxX > maxX)
                {
                    maxX = data.MaxX;
                }
                if (data.MinY < minY)
                {
                    minY = data.MinY;
                }
                if (data.MaxY > maxY)
                {
                    maxY = data.MaxY;
                }
            }

            int width = maxX - minX;
            int height = maxY - minY;

            X = minX + (width / 2);
            Y = minY + (height / 2);
        }

        /// <summary>
        /// Falls back to double.Parse in the current culture and truncates toward zero, so "12.7"
        /// gives 12 and "-3.9" gives -3 where '.' is the decimal separator; anything unparsable,
        /// including null, gives 0.
        /// </summary>
        private int IntParse(string str)
        {
            int ret;
            try
            {
                ret = int.Parse(str);

            }catch (Exception)
            {
                try
                {
                    double tmp = double.Parse(str);
                    ret = (int)tmp;
                }
                catch (Exception)
                {
                    ret = 0;
                }
            }

            return ret;
        }

        private string ToString(OneStroke.ObjectType type)
        {
            switch (type)
            {
                case OneStroke.ObjectType.Pen:  return "Pen";
                // Line strokes are written under the same name as Pen, and Error gives an empty
                // string.
                case OneStroke.ObjectType.Line:  return "Pen";
                case OneStroke.ObjectType.Eraser: return "Eraser";
                default: return "";
            }
        }



        #endregion
    }
}
