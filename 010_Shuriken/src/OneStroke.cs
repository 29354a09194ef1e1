/*
 * Holds one drawn stroke: its id, type, colour, thickness, transparency and list of points, plus
 * the bounding box and centre of those points. Read takes an XmlReader positioned on an Object
 * element, pulls the attributes from it, then collects Point elements until the closing Vectors
 * tag, which is where the box and centre are set. Write emits the points as one MoveTo followed by
 * LineTo elements, and IsSameAttribute lets HandWriteData decide which neighbouring strokes share
 * one Object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;

namespace Shuriken
{
    class OneStroke
    {
        #region 定数定義

        /// <summary>
        /// Error is 0, so it is also the Type of a stroke whose type attribute was missing or not
        /// recognised by GetType.
        /// </summary>
        public enum ObjectType
        {
            Error = 0,
            Pen = 1,
            Line = 2,
            Eraser = 3
        };

        #endregion

        #region プロパティ

        public int ID { get; set; }
        public ObjectType Type { get; set; }
        public int Color { get; set; }
        public int Thickness { get; set; }
        public int Transparency { get; set; }
        public List<Point> StrokeData { get; set; }

        /// <summary>
        /// X, Y, Width and Height are derived from the Min/Max bounds when ReadVectors reaches the
        /// closing Vectors tag; they stay 0 if it never does.
        /// </summary>
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int MinX { get; set; }
        public int MinY { get; set; }
        public int MaxX { get; set; }
        public int MaxY { get; set; }

        #endregion


        public OneStroke()
        {
            StrokeData = new List<Point>();
        }

        /// <summary>
        /// Only colour, thickness, transparency and type are compared; id and points do not count,
        /// so strokes with different ids can still be merged into one Object.
        /// </summary>
        public bool IsSameAttribute(OneStroke stroke)
        {
            if (Color == stroke.Color
                && Thickness == stroke.Thickness
                && Transparency == stroke.Transparency
                && Type == stroke.Type)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The attributes must be read first, while the reader is still on the Object element;
        /// ReadVectors then moves it forward and leaves it on the closing Vectors tag.
        /// </summary>
        public void Read(XmlReader reader)
        {
            ReadObjectAttribute(reader);
            ReadVectors(reader);
        }

        public void Write(XmlTextWriter writer)
        {
            WriteStroke(writer);
        }

        #region xml
        #region xml read

        private void ReadObjectAttribute(XmlReader reader)
        {

            if (reader.MoveToFirstAttribute())
            {

                do
                {
                    switch (reader.Name)
                    {
                        case "id":
                            ID = IntParse(reader.Value);
                            break;
                        case "type":
                            Type = GetType(reader.Value);
                            break;
                        case "color":
                            {
                                // 16進数文字列であり、リンクの画像共有と並びが異なるので入れ替えて変換
                                string str = reader.Value;
                                // Needs at least six characters, otherwise Substring throws;
                                // characters past six are ignored, and a non-hex pair makes
                                // Convert.ToInt32 throw. Example: "112233" is rebuilt as "332211"
                                // and stored as 0x332211 (3351057).
                                string first = str.Substring(0, 2);
                                string second = str.Substring(2, 2);
                                string third = str.Substring(4, 2);

                                Color = Convert.ToInt32(third + second + first, 16);
                            }
                            break;
                        case "thickness":
                            Thickness = IntParse(reader.Value);
                            break;
                        case "transparency":
                            Transparency = IntParse(reader.Value);
                            break;
                        default:
                            break;
                    }

                } while (reader.MoveToNextAttribute());

            }
        }

        private void ReadVectors(XmlReader reader)
        {
            int x, y;
            x = y = 0;

            // Sentinels, so that the first point sets every bound.
            MinX = MinY = int.MaxValue;
            MaxX = MaxY = int.MinValue;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "Point":
                            {
                                // Coordinates are reset for each Point, so a missing x or y reads
                                // as 0; a Point with no attributes at all is not added.
                                x = y = 0;
                                //座標取得
                                if (reader.MoveToFirstAttribute())
                                {
                                    do
                                    {
                                        if (reader.Name == "x")
                                        {
                                            x = IntParse(reader.Value);
                                        }
                                        else if (reader.Name == "y")
                                        {
                                            y = IntParse(reader.Value);
                                        }
                                    } while (reader.MoveToNextAttribute());
                                    Point point = new Point(x, y);

                                    StrokeData.Add(point);

                                    if (x < MinX)
                                    {
                                        MinX = x;
                                    }
                                    if (x > MaxX)
                                    {
                                        MaxX = x;
                                    }
                                    if (y < MinY)
                                    {
                                        MinY = y;
                                    }
                                    if (y > MaxY)
                                    {
                                        MaxY = y;
                                    }

                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement)
                {
                    switch (reader.Name)
                    {
                        // Only a closing Vectors tag ends the loop. Every Point before it counts,
                        // however it is nested, and if there is no such tag the reader runs to the
                        // end of the document. Example: points (10, 20) and (50, 60) give Width
                        // 40, Height 40 and centre (30, 40).
                        case "Vectors":
                            Width = MaxX - MinX;
                            Height = MaxY - MinY;
                            X = MinX + (Width / 2);
                            Y = MinY + (Height / 2);
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Tries an integer first, then a truncated double in the current culture, and gives 0 if
        /// both fail.
        /// </summary>
        private int IntParse(string str)
        {
            int ret;
            try
            {
                ret = int.Parse(str);

            }
            catch (Exception)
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

        #endregion

        #region xml write

        public void WriteObjectAttribute(XmlTextWriter writer)
        {
            writer.WriteAttributeString("id", ID.ToString());
            // Type is written by its enum name, so Line appears as "Line" and an unset type as
            // "Error"; the colour goes under linecolor in the stored byte order, so 0x332211
            // becomes "332211".
            writer.WriteAttributeString("type", Enum.GetName(typeof(ObjectType), Type));
            writer.WriteAttributeString("x", X.ToString());
            writer.WriteAttributeString("y", Y.ToString());
            writer.WriteAttributeString("rotation", "0");
            writer.WriteAttributeString("width", Width.ToString());
            writer.WriteAttributeString("height", Height.ToString());
            writer.WriteAttributeString("magnification_x", "100.0000%");
            writer.WriteAttributeString("magnification_y", "100.0000%");
            writer.WriteAttributeString("linecolor", Color.ToString("x6"));
            writer.WriteAttributeString("thickness", Thickness.ToString());
            writer.WriteAttributeString("transparency", Transparency.ToString());
            writer.WriteAttributeString("reverse", "False");
        }

        private void WriteStroke(XmlTextWriter writer)
        {
            // The first point opens the path with MoveTo and each later one adds a LineTo; an
            // empty list writes nothing.
            bool first = true;
            foreach (var p in StrokeData)
            {
                if (first)
                {
                    writer.WriteStartElement("MoveTo");
                    first = false;
                }
                else
                {
                    writer.WriteStartElement("LineTo");
                }

                writer.WriteAttributeString("x", p.X.ToString());
                writer.WriteAttributeString("y", p.Y.ToString());

                writer.WriteEndElement();
            }
        }

        #endregion
        #endregion

        #region      

        /// <summary>
        /// Matching is case-sensitive, so "Pen" or "PEN" gives Error.
        /// </summary>
        private ObjectType GetType(string str)
        {
            switch (str)
            {
                case "pen": return ObjectType.Pen;
                case "line": return ObjectType.Line;
                case "eraser": return ObjectType.Eraser;
                default: return ObjectType.Error;
            }
        }

        #endregion
    }
}
