/*
 * Flattens generic dictionaries and lists into SerializationInfo entries named by a collection
 * name plus an index, and rebuilds them from the same names. It also writes one object of type T
 * to a file and reads it back. Serializer<T> uses a SOAP formatter, and BinarySerializer<T> swaps
 * in a binary one through GetFormatter, so both share the same file handling. Without an explicit
 * path, the file path is the configured serialization directory, then FileName, then ".xml".
 * Writes of the same T share one lock; reads take none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters;
using System.Diagnostics;

using VallaLio.Impl;

namespace VallaLio.Impl
{
 internal class SerializerHelper
 {
  /// <summary>
  /// Writes the count, then a key and value entry per pair, numbered in enumeration order. For
  /// example, "Map" with two pairs yields MapCount=2, MapItem0, MapValue0, MapItem1 and MapValue1.
  /// </summary>
  public static void SerializeGenericCollection<TKey, TValue>(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context, ref Dictionary<TKey, TValue> genericCollection, string collectionName)
  {
   // add collection length
   int colCount = genericCollection.Count;

   info.AddValue(collectionName + "Count", colCount);

   // add each element, and it's id
   int i = 0;
   foreach (KeyValuePair<TKey, TValue> kvp in genericCollection)
   {
    TValue coreObject = kvp.Value;
    TKey key = kvp.Key;

    info.AddValue(collectionName + "Item" + i.ToString(), key);
    info.AddValue(collectionName + "Value" + i.ToString(), coreObject);

    ++i;
   }
  }

  /// <summary>
  /// Must be called with the same collectionName and type arguments used when writing. A missing
  /// entry makes GetInt32 or GetValue throw. A duplicate key makes Add throw ArgumentException,
  /// which is traced and rethrown.
  /// </summary>
  public static Dictionary<TKey, TValue> DeSerializeGenericCollection<TKey, TValue>(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context, string collectionName)
  {
   // get collection length
   int colCount = info.GetInt32(collectionName + "Count");

   // create collection
   Dictionary<TKey, TValue> genericCollection = new Dictionary<TKey, TValue>(colCount);
   for (int i = 0; i < colCount; ++i)
   {
    // recieve each element, and its id
    // create a element key based on collectionName for serialization/deserialization
    string tmpElementKey = collectionName + "Item" + i.ToString();
    TKey key = (TKey)info.GetValue(tmpElementKey, typeof(TKey));
    TValue coreObject = (TValue)info.GetValue(collectionName + "Value" + i.ToString(), typeof(TValue));

    // add
    try
    {
     genericCollection.Add(key, coreObject);
    }
    catch (ArgumentException ex)
    {
     System.Diagnostics.Trace.WriteLine(ex.Message);
     throw;
    }
   }

   // done
   return genericCollection;
  }

  /// <summary>
  /// Reads only the Count and Item entries, matching the list writer below rather than the
  /// dictionary one. The index keeps the original element order.
  /// </summary>
  public static List<T> DeSerializeGenericCollection<T>(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context, string collectionName)
  {
   // get collection length
   int colCount = info.GetInt32(collectionName + "Count");

   // create collection
   List<T> genericCollection = new List<T>(colCount);
   for (int i = 0; i < colCount; ++i)
   {
    // recieve each element
    // create a element key based on collectionName for serialization/deserialization
    string tmpElementKey = collectionName + "Item" + i.ToString();
    T coreObject = (T)info.GetValue(tmpElementKey, typeof(T));

    // add
    try
    {
     genericCollection.Add(coreObject);
    }
    catch
    {
     throw;
    }
   }

   // done
   return genericCollection;
  }

  /// <summary>
  /// For a list named "Tags" with three elements, this writes TagsCount=3 and then TagsItem0 to
  /// TagsItem2.
  /// </summary>
  public static void SerializeGenericCollection<T>(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context, ref List<T> genericCollection, string collectionName)
  {
   // add collection length
   int colCount = genericCollection.Count;

   info.AddValue(collectionName + "Count", colCount);

   // add each element, and its id
   int i = 0;
   foreach (T coreObject in genericCollection)
   {
    string tmpKey = collectionName + "Item" + i.ToString();
    info.AddValue(tmpKey, coreObject);

    ++i;
   }
  }
 }

 public class Serializer<T>
 {
  /// <summary>
  /// A static field in a generic class gives one lock per closed Serializer&lt;T&gt;, which
  /// BinarySerializer&lt;T&gt; shares. It serializes writes for a given T across all instances.
  /// </summary>
  private static object thisLock = new object();

  /// <summary>
  /// Joined to fileName by plain concatenation, with no separator added.
  /// </summary>
  private string pathName = VallaLio.Impl.Utlities.getPath(VallaLio.Impl.Utlities.PATHCONSTANTS.SERIALIZATION);
  /// <summary>
  /// ".xml" is appended again when the path is built, so the default file becomes "Obj.xml.xml".
  /// </summary>
  private string fileName = "Obj.xml";

  public Serializer(string fileName)
  {
   this.fileName = fileName;
  }

  public Serializer()
  {
  }

  public string FileName
  {
   get { return fileName; }
   set { fileName = value; }
  }

  /// <summary>
  /// Checks the same composed path that the parameterless ToStream and FromStream use.
  /// </summary>
  public bool IsFileExit()
  {
   if (File.Exists(pathName + fileName + ".xml"))
   {
    return true;
   }
   else
   {
    return false;
   }
  }

  public void ToStream(T stuff)
  {
   // lock
   lock (thisLock)
   {
    // create the directory
    if (!File.Exists(pathName))
    {
     Directory.CreateDirectory(pathName);
    }


    // create a formatter
    IFormatter formatter = GetFormatter();
    // FileMode.Create overwrites any existing file with the same name.
    Stream stream = new FileStream(pathName + fileName + ".xml", FileMode.Create);

    try
    {
     // Disposing the stream closes the file even if Serialize throws. The handlers below only
     // trace the message before rethrowing.
     using (stream)
     {
      // write object
      formatter.Serialize(stream, stuff);

      // close file
      stream.Close();
     }
    }
    catch (SerializationException ex)
    {
     System.Diagnostics.Trace.WriteLine(ex.Message);
     throw;
    }
    catch (Exception ex)
    {
     System.Diagnostics.Trace.WriteLine(ex.Message);
     throw;
    }
   }
  }

  /// <summary>
  /// Uses the given path unchanged: no directory is created and no ".xml" is appended.
  /// </summary>
  public void ToStream(T stuff,string pathName)
  {
   // lock
   lock (thisLock)
   {


    IFormatter formatter = GetFormatter();
    Stream stream = new FileStream(pathName, FileMode.Create);

    try
    {
     using (stream)
     {
      // write object
      formatter.Serialize(stream, stuff);

      // close file
      stream.Close();
     }
    }
    catch (SerializationException ex)
    {
     System.Diagnostics.Trace.WriteLine(ex.Message);
     throw;
    }
    catch (Exception ex)
    {
     System.Diagnostics.Trace.WriteLine(ex.Message);
     throw;
    }
   }
  }

  public T FromStream(string pathName)
  {
   // create a formattter
   IFormatter formatter = GetFormatter();
   // Opened before the try, so a missing file throws here without being traced.
   Stream stream = new FileStream(pathName, FileMode.Open, FileAccess.Read);
   try
   {
    using (stream)
    {
     // restore object

     T returnObject = (T)formatter.Deserialize(stream);

     // close stream
     stream.Close();

     // done
     return returnObject;
    }
   }
   catch (SerializationException ex)
   {
    System.Diagnostics.Trace.WriteLine(ex.Message);
    throw;
   }
  }

  public T FromStream()
  {
   // create a formattter
   IFormatter formatter = GetFormatter();
   // Reads the composed path written by ToStream(T), so FileName must match the one used when
   // writing.
   Stream stream = new FileStream(pathName + fileName + ".xml", FileMode.Open, FileAccess.Read);
   try
   {
    using (stream)
    {
     // restore object

     T returnObject = (T)formatter.Deserialize(stream);

     // close stream
     stream.Close();

     // done
     return returnObject;
    }
   }
   catch (SerializationException ex)
   {
    System.Diagnostics.Trace.WriteLine(ex.Message);
    throw;
   }
  }

  /// <summary>
  /// The only point that differs between the SOAP and binary variants.
  /// </summary>
  protected virtual IFormatter GetFormatter()
  {
   return new SoapFormatter();
  }
 }

 /// <summary>
 /// Writes to the same ".xml"-suffixed paths as the base class, but the content is binary.
 /// </summary>
 public class BinarySerializer<T> : Serializer<T>
 {
  public BinarySerializer(string fileName):base(fileName){}
  public BinarySerializer() : base() { }
  protected override IFormatter GetFormatter()
  {
   return new BinaryFormatter();
  }
 }


}
