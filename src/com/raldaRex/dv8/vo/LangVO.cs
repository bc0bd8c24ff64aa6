/*
 * A language's string table with lookup by key.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;
    using System.Collections.Generic;

    public class LangVO : VOBase, IVOIn
    {

        public string language;
        public Dictionary<string, string> strings;


        public LangVO()
        {
        }

        /// <summary>
        /// Returns null both when no table is loaded and when the key is absent, so callers cannot
        /// tell the two cases apart.
        /// </summary>
        public string GetString(string key)
        {
            if (strings == null)
            {
                return   null;
            }
            if (strings.ContainsKey(key))
            {
                return strings[key];
            }
            return null;
        }
    }
}
