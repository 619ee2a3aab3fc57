using System;
using UnityEngine;

namespace PrivetorLab.Core
{
	// the device id, made once and kept in PlayerPrefs
	public static class KID
	{
		public static string naid
		{
			get
			{
				string id = PlayerPrefs.GetString("KID.naid");
				if (string.IsNullOrEmpty(id))
				{
					id = Guid.NewGuid().ToString("N");
					PlayerPrefs.SetString("KID.naid", id);
				}
				return id;
			}
		}
	}
}
