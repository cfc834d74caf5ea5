using System;
using System.Collections;
using System.Reflection;

namespace VallaLio.Impl
{
    #region Constructs
    /// <summary>
    /// A base class for all MTObjects.
    /// </summary>
    public abstract class BaseCloneObject : ICloneable
    {
        #region ICloneable Members
        /// <summary>
        /// Shallow-copies public fields by reflection into a new instance, then clones any
        /// ICloneable field values and collection entries.
        /// </summary>
        public object Clone()
        {
            // Needs a public parameterless constructor on the runtime type, or CreateInstance
            // throws.
            object result = Activator.CreateInstance(this.GetType());

            // GetFields returns only public fields. Fields are matched by position, so both arrays
            // come from the same type in the same order.
            FieldInfo[] sourceFI = result.GetType().GetFields();

            int index = 0;
            foreach (FieldInfo parentFieldInfo in this.GetType().GetFields())
            {
                // check if we need to clone the contents of the field
                Type cloneType = parentFieldInfo.FieldType.GetInterface("ICloneable", true);
                if (null != cloneType)
                {
                    // IClonable Object: clone    
                    ICloneable nextLevel = (ICloneable)parentFieldInfo.GetValue(this);
                    // A cloneable field that holds null stays null in the clone.
                    sourceFI[index].SetValue(result, nextLevel == null ? null : nextLevel.Clone());
                }
                else
                {
                    // Non-cloneable values are shared by reference, so a collection field in the
                    // clone is, at this point, the same object as in the source.
                    sourceFI[index].SetValue(result, parentFieldInfo.GetValue(this));
                }

                // does this field implement IEnumerable?
                Type cloneableEnumType = parentFieldInfo.FieldType.GetInterface("IEnumerable", true);
                if (null != cloneableEnumType && null != parentFieldInfo.GetValue(this))
                {
                    // yes
                    IEnumerable collection = (IEnumerable)parentFieldInfo.GetValue(this);

                    // does it implement IList: it means the collection is a type of array that can store indexed objects
                    Type implementIList = sourceFI[index].FieldType.GetInterface("IList", true);
                    Type implementIDictionaty = sourceFI[index].FieldType.GetInterface("IDictionary", true);

                    // partially cloned collection, child object are cloned separately
                    int i = 0;
                    if (implementIList != null)
                    {
                        // A list copied by reference is first replaced by a new list of the same
                        // type, so writing clones into it leaves the source object's list as is.
                        IList resultListObj = (IList)sourceFI[index].GetValue(result);
                        if (ReferenceEquals(resultListObj, collection))
                        {
                            resultListObj = (IList)Activator.CreateInstance(collection.GetType());
                            foreach (object entry in collection)
                            {
                                resultListObj.Add(entry);
                            }
                            sourceFI[index].SetValue(result, resultListObj);
                        }

                        foreach (object entry in collection)
                        {
                            Type clonableType = entry == null ? null : entry.GetType().GetInterface("ICloneable", true);
                            if (null != clonableType)
                            {
                                ICloneable clonableColEntry = (ICloneable)entry;

                                // Entries that are not ICloneable keep their index through i but
                                // stay shared.
                                resultListObj[i] = clonableColEntry.Clone();
                            }
                            ++i;
                        }
                    }
                    else if (implementIDictionaty != null)
                    {
                        IDictionary resultDictObj = (IDictionary)sourceFI[index].GetValue(result);
                        if (ReferenceEquals(resultDictObj, collection))
                        {
                            resultDictObj = (IDictionary)Activator.CreateInstance(collection.GetType());
                            foreach (DictionaryEntry entry in (IDictionary)collection)
                            {
                                resultDictObj.Add(entry.Key, entry.Value);
                            }
                            sourceFI[index].SetValue(result, resultDictObj);
                        }

                        i = 0;
                        foreach (DictionaryEntry entry in (IDictionary)collection)
                        {
                            Type clonableType = entry.Value.GetType().GetInterface("ICloneable", true);
                            if (null != clonableType)
                            {
                                ICloneable clonableColEntry = (ICloneable)entry.Value;

                                // Replaces the value under the same key in the clone's dictionary.
                                resultDictObj[entry.Key] = clonableColEntry.Clone();
                            }
                            ++i;
                        }
                    }
                }
                ++index;
            }
            return result;
        } 
        #endregion
    }
    #endregion
}
