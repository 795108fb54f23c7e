/*
 * Adds a List<T> extension that joins the items' string forms with a delimiter, a comma by
 * default, and puts none after the last item. For example, [1, 2, 3] gives "1,2,3", and an empty
 * list gives "".
 */
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

namespace PM.Utils
{
	public static class Utils
	{
		public static string ListToDelimitedString<T>(this List<T> list, char delimiter = ',')
        {
		    StringBuilder rangeBuilder = new StringBuilder();
            for (int i = 0; i < list.Count; i++)
            {
                rangeBuilder.Append(list[i]);
                if (i != list.Count - 1) 
                    rangeBuilder.Append(delimiter); 
            }
            return rangeBuilder.ToString();
        }
	}
}
