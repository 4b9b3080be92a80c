/*
 * Finds the start and duration for one named entry of a movie in the static Jsoncontent text,
 * which holds JSON documents separated by ';'. Both outputs stay -1 when the text is null or no
 * entry matches.
 */
using UnityEngine;
using SimpleJSON;

public class GetMovieData
{
    /// <summary>
    /// Must be assigned before GetData is called, or the lookup only logs and returns -1.
    /// </summary>
    public static string Jsoncontent = null;
    public void GetData(string fileContent,string moviename, string name, out int start, out int duration)
    {
        start = -1;
        duration = -1;
        if (Jsoncontent != null)
        {
            // The fileContent argument is always replaced, so only the static text is searched.
            fileContent = Jsoncontent;
            Debug.Log("GetData:" + fileContent);
            string[] node = fileContent.Split(';');
            for (int i = 0; i < node.Length; i++)
            {
                JSONNode json = JSONNode.Parse(node[i]);
                Debug.Log(json);
                // json[moviename] is expected to be an array of objects with string fields name,
                // start and duration.
                for (int m = 0; m < json[moviename].Count; m++)
                {

                    string entryName = (string)json[moviename][m]["name"];

                    if (entryName == name)
                    {
                        // int.Parse throws if start or duration is not an integer string.
                        start = int.Parse((string)json[moviename][m]["start"]);
                        duration = int.Parse((string)json[moviename][m]["duration"]);
                        Debug.Log("开始位置：；" + start + "持续时常：" + duration);
                        // break leaves only the inner loop, so a match in a later ';' segment
                        // overwrites an earlier one.
                        break;
                    }
                }

            }
        }
        else { Debug.Log("JsonContent不存在"); }

    }
}
