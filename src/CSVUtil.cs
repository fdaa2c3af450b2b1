/*
 * Parses a CSV text asset from Resources into rows, each a list of field strings, in a single
 * character scan. Two flags drive the scan: inQuote marks that the scan is inside a quoted field,
 * and tagged marks that a new field has just begun. A doubled quote inside quotes becomes one
 * literal quote. CR, LF or CRLF ends a row.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// CSV读取类
/// </summary>
public class CSVUtil
{
    #region Public Methods

    public static List<List<string>> Read(string path)
    {
        // Everything from the first dot onward is dropped, so "items.csv" loads "data/items"; a
        // missing asset returns null.
        TextAsset textAsset = Resources.Load<TextAsset>("data/" + (path.Split('.')[0]));
        if (textAsset == null)
            return null;

        string all = textAsset.text;

        if (all == null)
            return null;

        List<List<string>> res = new List<List<string>>();
        List<string> cur = new List<string>();
        string curWord = "";

        bool inQuote = false;
        // tagged is true at the start, after a comma and after a row end, and it turns false at
        // any plain character. A quote opens a quoted field only while tagged is true; a quote in
        // the middle of unquoted text is kept as a character.
        bool tagged = true;

        for (int i = 0; i < all.Length; i++)
        {
            char c = all[i];

            if (inQuote) //是否在双引号里面,明显下面的if走完后会检测这个if
            {
                if (c == '\"') //如果遇到引号有两个可以代表转义
                {
                    // Inside quotes, "a""b" yields a"b; a single quote closes the field, and any
                    // text after it is appended to the same field.
                    if (i < all.Length - 1 && all[i + 1] == '\"') // 如果是转义的话自己无需做贡献,喂给下一轮就好了
                    {
                        curWord += "\"";
                        ++i;
                    }
                    else //否则代表这串双引号结束了.那么inQuote置为false
                    {
                        inQuote = false;
                    }
                }
                else  //否则算作正常内容
                {
                    curWord += c;
                }

                /*
				+ 以上就通过inQuote判断双引号那块.也就是说如果你CSV里面的结构手动把双引号标签放进去的话. ""HEHEH""
				+ 这样出来的就变成了"HEHE"
				*/

                continue; //喂进去
            }

            switch (c)
            {
                case ',':
                    cur.Add(curWord);
                    curWord = "";
                    tagged = true;
                    break;
                case '\"':                    //当前不是转义状态,且碰到了转义.进入
                    if (tagged) //tagged用途.如果当前下一格有东西或者是转义状态了,内容照常添加过去
                        inQuote = true;
                    else
                        curWord += c;        //下一次若是逗号则ok
                    break;
                case '\r':
                    // The field is added when it has text or a field has just begun, so a trailing
                    // comma yields a final empty field and a blank line yields a row holding one
                    // empty string.
                    if (curWord.Length > 0 || tagged)
                    {
                        cur.Add(curWord);
                        curWord = "";
                    }
                    res.Add(cur);
                    cur = new List<string>();
                    tagged = true;
                    if (i < all.Length - 1 && all[i + 1] == '\n')
                    {
                        ++i;
                    }
                    break;
                case '\n':
                    if (curWord.Length > 0 || tagged)
                    {
                        cur.Add(curWord);
                        curWord = "";
                    }
                    res.Add(cur);
                    cur = new List<string>();
                    tagged = true;
                    // A second LF directly after an LF is skipped as well, so "a\n\nb" gives the
                    // rows [a] and [b] with no empty row between them.
                    if (i < all.Length - 1 && all[i + 1] == '\n')
                    {
                        ++i;
                    }
                    break;
                default:
                    tagged = false;
                    curWord += c;
                    break;
            }
        }

        // 读到最后一个
        if (curWord.Length > 0 || (tagged && cur.Count > 0))
        {
            cur.Add(curWord.Trim());
        }
        if (cur.Count > 0)
        {
            res.Add(cur);
        }

        return res;
    }
    #endregion
}
