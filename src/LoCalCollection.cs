using ObneTec;

namespace VallaLio.Impl
{
    internal class LoCalCollection : ILoCalCollection
    {
        /// <summary>
        /// The list index must equal the IntSrcEnum value so the indexer returns the right source.
        /// </summary>
        private System.Collections.Generic.List<ObneTec.ILoCal> loCals;

        // used for default
        public System.Collections.Generic.List<ObneTec.ILoCal> LoCals
        {
            get { return this.loCals; }
            set { this.loCals = value; }
        }


        /// <summary>
        /// Builds one SOURCE LoCal for each source from SrcA up to but not including maxSrc; this
        /// assumes SrcA is 0 so positions match enum values.
        /// </summary>
        public LoCalCollection(IIHardwareCalController ctrl, MTEnum.IntSrcEnum maxSrc)
        {
            this.LoCals = new System.Collections.Generic.List<ObneTec.ILoCal>((int)maxSrc);
            for (MTEnum.IntSrcEnum i = MTEnum.IntSrcEnum.SrcA; i < maxSrc; i++)
            {
                LoCal loCal = new LoCal(ctrl, i, MTEnum.LOCalModuleType.SOURCE);
                this.LoCals.Add(loCal);
            }
        }

        /// <summary>
        /// Get the number of LO cals in the collection.
        /// </summary>
        public int Count
        {
            get { return this.LoCals.Count; }
        } // Count

       
        public System.Collections.Generic.IEnumerator<ILoCal> GetEnumerator()
        {
            return this.LoCals.GetEnumerator();
        }

        /// <summary>
        /// Get a LoCal by source.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public ILoCal this[MTEnum.IntSrcEnum key]
        {
            get { return (LoCals[(int)key]); }
        }
    } //LoCalCollection

}  //VallaLio.Impl
