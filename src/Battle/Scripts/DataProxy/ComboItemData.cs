/*
 * Wraps a list of combo items that starts empty, never null.
 */
using System.Collections.Generic;
using FC.Net;
using Newtonsoft.Json.Linq;
using FC.DS;


public class ComboItemList
{
	public List<ComboItemVO> list = new List<ComboItemVO>();
}
