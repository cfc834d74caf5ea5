/*
 * A plain record of one limit segment (line number, trace side, test type, endpoints and circle
 * radius), with public fields and a parameterless constructor so that XmlSerializer can read and
 * write it.
 */
using System;
using System.Xml.Serialization;
using ObneTec;

namespace VallaLio.Impl
{
  public class LimitSegmentItem
  {
    public LimitSegmentItem() { }

    public LimitSegmentItem(int lineNumber, bool isUpperTrace, MTEnum.LimitTestType testType, double x1, Single y1, double x2, Single y2, Single circleRadius)
    {
      this.LineNumber = lineNumber;
      this.IsUpperTrace = isUpperTrace;
      this.TestType = testType;
      this.X1 = x1;
      this.Y1 = y1;
      this.X2 = x2;
      this.Y2 = y2;
      this.CircleRadius = circleRadius;
    }

    public int LineNumber;
    public bool IsUpperTrace = true;
    public MTEnum.LimitTestType TestType;
    public double X1;
    public double X2;
    public float Y1;
    public float Y2;
    public float CircleRadius;
  }
}
