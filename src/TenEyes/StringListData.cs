/*
 * Wraps a serializable list of strings that starts out empty.
 */
using System.Collections.Generic;

namespace TenEyes
{
    [System.Serializable]
    public class StringListData
    {
        public List<string> Strings = new List<string>();
    }
}
