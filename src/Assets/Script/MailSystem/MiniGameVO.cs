/*
 * Plain field container; reward and banner stay untyped Json.NET objects.
 */
using Newtonsoft.Json.Linq;

public class MiniGameVO
{
    public int status;
    public int position;
    public int gems;
    public JObject[] reward;
    public int token;
    public int type;
    public JObject banner;
}
