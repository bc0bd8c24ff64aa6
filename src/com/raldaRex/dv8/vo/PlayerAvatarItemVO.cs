/*
 * Links a player to an owned avatar item and its equip type, and resolves the shared item
 * definition by passing itself to GameManager.
 */
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
	public class PlayerAvatarItemVO : VOBase, IVOIn{
			
		
		public string id;
		public string avatarItemId;
		public string playerId;
		public string equipType;


		
		public AvatarItemVO GetCoreData(){
			
			return GameManager.GetAvatarItemCoreData(this);
		}

		void IVOIn.PopulateFromSFObject(ISFSObject data) 
		{
			this.PopulateFromSFObject(data);
		}
	}
}
