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
                    // Throws NullReferenceException if a cloneable field holds null.
                    sourceFI[index].SetValue(result, nextLevel.Clone());
                }
                else
                {
                    // Non-cloneable values are shared by reference, so a collection field in the
                    // clone is, at this point, the same object as in the source.
                    sourceFI[index].SetValue(result, parentFieldInfo.GetValue(this));
                }

                // does this field implement IEnumerable?
                Type cloneableEnumType = parentFieldInfo.FieldType.GetInterface("IEnumerable", true);
                if (null != cloneableEnumType)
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
                        // Because the list was copied by reference, writing a clone into it here
                        // also changes the entry in the source object's list.
                        IList resultListObj = (IList)sourceFI[index].GetValue(result);

                        foreach (object entry in collection)
                        {
                            Type clonableType = entry.GetType().GetInterface("ICloneable", true);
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

                        i = 0;
                        foreach (DictionaryEntry entry in collection)
                        {
                            Type clonableType = entry.Value.GetType().GetInterface("ICloneable", true);
                            if (null != clonableType)
                            {
                                ICloneable clonableColEntry = (ICloneable)entry.Value;

                                // Replaces the value under the same key; the dictionary instance
                                // itself is the one copied by reference.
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
