/*
 * Root object for XML files of limit segments: a version attribute plus an array of
 * LimitSegmentItem entries, kept internally in an ArrayList.
 */
using System.Collections;
using System.Xml.Serialization;

namespace VallaLio.Impl
{
  [XmlRoot("LimitSegmentRoot", Namespace = "", IsNullable = false)]
  public class LimitSegmentList
  {
    [XmlAttribute(AttributeName = "LimitSegmentVersion")]
    public string version = "1.0";

    private ArrayList segmentList;

    public LimitSegmentList()
    {
      this.segmentList = new ArrayList();
    }

    [XmlArray("LimitSegementArray")]
    [XmlArrayItem("LimitSegment", typeof(LimitSegmentItem))]
    public LimitSegmentItem[] LimitSegement
    {
      set
      {
        // A null array keeps the current list; any other array is copied into a new list.
        if (value == null) return;
        this.segmentList = new ArrayList(value);
      }

      get
      {
        // Each read builds a new array, so changing that array leaves the list as it was; AddItem
        // appends to the list itself.
        return (LimitSegmentItem[])this.segmentList.ToArray(typeof(LimitSegmentItem));
      }
    }

    public void AddItem(LimitSegmentItem item)
    {
      this.segmentList.Add(item);
    }
  }
}
