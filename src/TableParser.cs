/*
 * Parses delimited text into rows of column-name-to-value pairs: the first line gives the column
 * names, and every later line becomes one row keyed by its line number, starting at 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

public static class TableParser 
{
    public static bool LoadFromTextAsset(TextAsset rAsset, string strToken, ref Dictionary<int, Dictionary<string, string>> rTableDic)
    {
        try
        {
            StringReader rReader = new StringReader(rAsset.text);
            string strLine = string.Empty;
			int iLine = 0;

			Dictionary<int, string> rColumnDic = new Dictionary<int, string>();
			
			while ((strLine = rReader.ReadLine()) != null)
			{
				int iColumn = 0;
				
				// strToken is used as a regular expression pattern, so characters such as '|' or
				// '.' would need escaping.
				Regex rRegex = new Regex(strToken);

				if (iLine != 0)
				{
					Dictionary<string, string> rDic = new Dictionary<string, string>();

					string strColumn;
					
					foreach (string rValue in rRegex.Split(strLine))
					{
						// A cell beyond the header's width gets a null column name, and a repeated
						// header name repeats a key; either makes Add throw, so the whole call
						// returns false.
						rColumnDic.TryGetValue(iColumn, out strColumn);

						rDic.Add(strColumn, rValue);
						
						iColumn++;
					}

					rTableDic.Add(iLine, rDic);
				}
				else
				{			
					foreach (string rValue in rRegex.Split(strLine))
					{
						rColumnDic.Add(iColumn, rValue);
						
						iColumn++;
					}					
				}
			
				iLine++;             
			}

			rReader.Close();

			return true;
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }

        return false;
    }
}
