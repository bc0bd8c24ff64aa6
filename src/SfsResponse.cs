/*
 * Turns a SmartFox extension reply into value objects. The constructor picks the payload according
 * to cmd, passes each found SFSObject through BuildVO to VOFactory, and sets success. voList can
 * be empty even when success is true, because BuildVO drops null results.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;

using com.raldaRex.dv8.vo;

using UnityEngine;

public class SfsResponse 
{
	public string type;
	public string cmd;
	public bool success;
	public List<IVOIn> voList;
	public ISFSObject payload;

	public SfsResponse(string cmd, ISFSObject responseParams)
	{
		voList = new List<IVOIn>();
		this.cmd = cmd;

		ISFSObject response = null;
		// An "arguments" array comes first, and only its element 0 is used. Failing that, a lone
		// "response" object is used. Otherwise every object in the "response" array is built.
		if(cmd == "broadcast" || cmd == "alert")
		{
			ISFSArray arguments = responseParams.GetSFSArray("arguments");
			ISFSArray responseArray = responseParams.GetSFSArray("response");
			if(arguments != null)
			{
				response = arguments.GetSFSObject(0);
			}
			else if(responseArray == null)
			{
				response = responseParams.GetSFSObject("response");
			}
			else
			{
				for (int i = 0; i < responseArray.Count; i++) 
				{
					BuildVO( responseArray.GetSFSObject(i));
				}
				success = true;
				return;
			}
		}
		else if(cmd == "transmit")
		{
			response = responseParams.GetSFSObject("response");
		}

		// Also reached for any cmd other than broadcast, alert or transmit. It logs every key =
		// value pair and leaves voList empty.
		if(response == null) 
		{
			string paramKeys = string.Empty;

			foreach( string key in responseParams.GetKeys() )
			{
				var data = responseParams.GetData( key );
				string val = data.Data == null ? "NULL" : data.Data.ToString();
				if( string.IsNullOrEmpty( paramKeys ) ) paramKeys = key + " = " + val;
				else paramKeys += "\n" + key  + " = " + val;
			}
			
			UnityEngine.DBG.Log("SfsResponse :: " + cmd + " came through but response couldn't be found!\n" + paramKeys );
			success = false;
			return;
		}
		success = true;
		BuildVO( response );
	}

	private void BuildVO( ISFSObject response )
	{
		IVOIn vo = VOFactory.FromSFSObject( response );
		
		if(vo != null)
		{
			voList.Add( vo );
		}
	}
}
