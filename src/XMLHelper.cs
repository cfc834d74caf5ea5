/*
 * Static helpers that persist settings as XML through an XmlTextWriter. CreateXMLFile opens the
 * file and writes the XML declaration; the caller then nests elements using the Write helpers,
 * each of which emits one complete element, and finally closes the writer. The time stamp and
 * complex-value helpers are built from the simple ones, so every time stamp shares the same
 * Year-to-Second child layout and can be read back the same way.
 */
using System;
using System.Xml;
using static AC_ManagedDspTypes.DspConst;

namespace VallaLio.Impl
{
    /// <summary>
    /// Provides Helper functions for persisting data to Xml Files
    /// </summary>
    class XMLHelper
    {
        /// <summary>
        /// Creates an XML textwriter to write to fileName
        /// </summary>
        /// <param name="fileName">Name of file to create</param>
        /// <returns>XML textwriter to fileName</returns>
        public static XmlTextWriter CreateXMLFile(string fileName)
        {
            // Get the file attributes

            System.IO.FileAttributes fa;

            // A read-only file is made writable first, because XmlTextWriter opens the path for
            // overwriting and would otherwise fail with UnauthorizedAccessException.
            if (System.IO.File.Exists(fileName))
            {
                fa = System.IO.File.GetAttributes(fileName);

                bool bIsReadOnly = ((fa & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly);

                if (bIsReadOnly)
                {
                    // Setting Normal clears every attribute, not just ReadOnly; a file that was
                    // also hidden, for example, ends up visible.
                    System.IO.File.SetAttributes(fileName, System.IO.FileAttributes.Normal);
                }
            }
            // A null encoding makes the writer use UTF-8 and omit the encoding attribute from the
            // declaration; this call sits outside the try, so a failure to open the file reaches
            // the caller.
            XmlTextWriter w = new XmlTextWriter(fileName, null);
            // The formatting and namespace options must be set before anything is written, because
            // the writer rejects some of them once output has started; the catch only logs, so the
            // writer is returned even if a setting failed.
            try
            {
                // Gets or sets how the XML is formatted.
                w.Formatting = Formatting.Indented;

                // Gets or sets how many IndentChars to write for each level in the hierarchy when.              
                w.Indentation = 3;

                //disable namespace to ease parsing
                w.Namespaces = false;

                // Writes the XML declaration with the version "1.0".
                w.WriteStartDocument();
            }
            catch (Exception e)
            {
                MtELWrapper.WriteErrorToEventLog("Error in CreateXML in TSFreqTableControl", e);
            }

            // The caller owns the writer and must close it; until then the file stays open and may
            // be incomplete.
            return w;
        }
        /// <summary>
        /// Writes a simple XML element with a name and a data double data type.
        /// </summary>
        /// <param name="ElementName">Name of the XML Element to create</param>
        /// <param name="value">Value of the XMl Element</param>
        /// <param name="w">XML Text Writer to use</param>
        public static void WriteXMLElementDouble(string ElementName,
            double value, XmlTextWriter w)
        {
            // WriteValue formats through XmlConvert, so 1.5 is written as 1.5 in every culture,
            // never 1,5.
            w.WriteStartElement(ElementName);
            w.WriteValue(value);
            w.WriteEndElement();
        }
        /// <summary>
        /// Writes a simple XML element with a name and a floating point data type.
        /// </summary>
        /// <param name="ElementName">Name of the XML Element to create</param>
        /// <param name="value">Value of the XMl Element</param>
        /// <param name="w">XML Text Writer to use</param>
        public static void WriteXMLElementFloat(string ElementName,
            float value, XmlTextWriter w)
        {
            // Float formatting is culture-invariant too; ("Gain", 0.25f, w) gives
            // <Gain>0.25</Gain>.
            w.WriteStartElement(ElementName);
            w.WriteValue(value);
            w.WriteEndElement();
        }

        /// <summary>
        /// Writes a simple XML element with a name and a integer data type.
        /// </summary>
        /// <param name="ElementName">Name of the XML Element to create</param>
        /// <param name="value">Value of the XMl Element</param>
        /// <param name="w">XML Text Writer to use</param>
        public static void WriteXMLElementInt(string ElementName, int value, XmlTextWriter w)
        {
            w.WriteStartElement(ElementName);
            w.WriteValue(value);
            w.WriteEndElement();
        }
        /// <summary>
        /// Writes a simple XML element with a name and a unsigned integer data type.
        /// </summary>
        /// <param name="ElementName">Name of the XML Element to create</param>
        /// <param name="value">Value of the XMl Element</param>
        /// <param name="w">XML Text Writer to use</param>
        public static void WriteXMLElementUInt(string ElementName, uint value, XmlTextWriter w)
        {
            w.WriteStartElement(ElementName);
            // The uint is cast to int, so in an unchecked context values above int.MaxValue come
            // out negative: 4294967295 is written as -1 and 2147483648 as -2147483648.
            w.WriteValue((int)value);
            w.WriteEndElement();
        }
        /// <summary>
        /// Writes a simple XML element with a name and a boolean data type.
        /// </summary>
        /// <param name="ElementName">Name of the XML Element to create</param>
        /// <param name="value">Value of the XMl Element</param>
        /// <param name="w">XML Text Writer to use</param>
        public static void WriteXMLElementBoolean(string ElementName,
            bool value, XmlTextWriter w)
        {
            w.WriteStartElement(ElementName);
            w.WriteValue(value);
            w.WriteEndElement();
        }
        /// <summary>
        /// Writes a simple XML element with a name and a string data type.
        /// </summary>
        /// <param name="ElementName">Name of the XML Element to create</param>
        /// <param name="value">Value of the XMl Element</param>
        /// <param name="w">XML Text Writer to use</param>
        public static void WriteXMLElementString(string ElementName,
            string value, XmlTextWriter w)
        {
            // The writer escapes the text, so a value like a<b is stored as a&lt;b.
            w.WriteStartElement(ElementName);
            w.WriteValue(value);
            w.WriteEndElement();

        }
        /// <summary>
        /// Writes a simple XML element with a name, an attribute and a string data type.
        /// </summary>
        /// <param name="ElementName">Name of the XML Element to create</param>
        /// <param name="AttributeName">Name of the Attribute for the Element being created</param>
        /// <param name="value">Value of the XMl Element</param>
        /// <param name="w">XML Text Writer to use</param>
        public static void WriteXMLElementAttributeString(string ElementName,
            string AttributeName, string value, XmlTextWriter w)
        {
            // Produces an element with one attribute and no content; ("Port", "id", "1") gives
            // <Port id="1" />.
            w.WriteStartElement(ElementName);
            w.WriteStartAttribute(AttributeName);
            w.WriteValue(value);
            w.WriteEndAttribute();
            w.WriteEndElement();
        }

        /// <summary>
        /// Writes a simple XML element with a name and a TIME_STAMP_STRUCT data type.
        /// </summary>
        /// <param name="ElementName">Name of the XML Element to create</param>
        /// <param name="timeStamp">TIME STAMP struct of the XMl Element</param>
        /// <param name="w">XML Text Writer to use</param>
        public static void WriteTimeStampStruct(string ElementName,
            Mobius_USB_Interface.TIME_STAMP_STRUCT timeStamp, XmlTextWriter w)
        {
            // Writes the struct fields as they are, each through WriteXMLElementUInt; the Day
            // child carries the struct's Date field.
            w.WriteStartElement(ElementName);
            //Gets or sets the year. The year is a number from 0 to 99.
            WriteXMLElementUInt("Year", timeStamp.Year, w);
            //Gets or sets the month portion of the date. This property will be an integer between 1 and 12.
            WriteXMLElementUInt("Month", timeStamp.Month, w);
            //Gets or sets the day of the week.
            WriteXMLElementUInt("Day", timeStamp.Date, w);
            //Gets or sets the hour portion of the time.
            WriteXMLElementUInt("Hour", timeStamp.Hour, w);
            //Gets or sets the minute portion of the time.
            WriteXMLElementUInt("Minute", timeStamp.Minute, w);
            //Gets or sets the seconds portion of the time.
            WriteXMLElementUInt("Second", timeStamp.Second, w);
            w.WriteEndElement();
        }

        /// <summary>
        /// Writes a simple XML element with a name and a DateTime data type.
        /// </summary>
        /// <param name="ElementName">Name of the XML Element to create</param>
        /// <param name="timeStamp">Time stamp of the XMl Element</param>
        /// <param name="w">XML Text Writer to use</param>
        public static void WriteTimeStampStruct(string ElementName, DateTime timeStamp, XmlTextWriter w)
        {
            // Uses the same six child names as the struct overloads, so one reader handles all
            // three; Year here is the full DateTime.Year value, and fractional seconds and the
            // time zone are not kept.
            w.WriteStartElement(ElementName);
            //Gets the year.
            WriteXMLElementInt("Year", timeStamp.Year, w);
            //Gets or sets the month portion of the date. This property will be an integer between 1 and 12.
            WriteXMLElementInt("Month", timeStamp.Month, w);
            //Gets the day of the month.
            WriteXMLElementInt("Day", timeStamp.Day, w);
            //Gets or sets the hour portion of the time.
            WriteXMLElementInt("Hour", timeStamp.Hour, w);
            //Gets or sets the minute portion of the time.
            WriteXMLElementInt("Minute", timeStamp.Minute, w);
            //Gets or sets the seconds portion of the time.
            WriteXMLElementInt("Second", timeStamp.Second, w);
            w.WriteEndElement();
        }
        /// <summary>
        /// Writes a simple XML element with a name and a TIME_STAMP_STRUCT data type.
        /// </summary>
        /// <param name="ElementName">Name of the XML Element to create</param>
        /// <param name="timeStamp">TIME STAMP struct of the XMl Element</param>
        /// <param name="w">XML Text Writer to use</param>
        public static void WriteTimeStampStruct(string ElementName,
            TIME_STAMP_STRUCT timeStamp, XmlTextWriter w)
        {
            // Same layout as the Mobius_USB_Interface overload, for the TIME_STAMP_STRUCT brought
            // in by the static import of DspConst.
            w.WriteStartElement(ElementName);
            //Gets or sets the year. The year is a number from 0 to 99.
            WriteXMLElementUInt("Year", timeStamp.Year, w);
            //Gets or sets the month portion of the date. This property will be an integer between 1 and 12.
            WriteXMLElementUInt("Month", timeStamp.Month, w);
            //Gets or sets the day of the week.
            WriteXMLElementUInt("Day", timeStamp.Date, w);
            //Gets or sets the hour portion of the time.
            WriteXMLElementUInt("Hour", timeStamp.Hour, w);
            //Gets or sets the minute portion of the time.
            WriteXMLElementUInt("Minute", timeStamp.Minute, w);
            //Gets or sets the seconds portion of the time.
            WriteXMLElementUInt("Second", timeStamp.Second, w);
            w.WriteEndElement();
        }
        /// <summary>
        /// Writes a simple XML element with a name and complex data type.
        /// </summary>
        /// <param name="ElementName">Name of the XML Element to create</param>
        /// <param name="real">Real portion of Element</param>
        /// <param name="imag">Imaginary portion of Element</param>
        /// <param name="w">XML Text Writer to use</param>
        public static void WriteComplexVal(string ElementName, float real,
            float imag, XmlTextWriter w)
        {
            // Produces <Name><Real>...</Real><Imag>...</Imag></Name>, with both parts formatted by
            // WriteXMLElementFloat.
            w.WriteStartElement(ElementName);
            WriteXMLElementFloat("Real", real, w);
            WriteXMLElementFloat("Imag", imag, w);
            w.WriteEndElement();
        }
    }
}
