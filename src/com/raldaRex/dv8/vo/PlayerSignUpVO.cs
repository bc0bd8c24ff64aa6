/*
 * Carries a player's sign-up profile: user id and name, image and profile urls, name parts, email,
 * gender, birthdate, country, language and location. All fields are strings, filled by the
 * inherited PopulateFromSFObject through the explicit IVOIn member.
 */
namespace com.raldaRex.dv8.vo{
	using com.raldaRex.dv8.util;
	using Sfs2X.Entities.Data;
	
	public class PlayerSignUpVO : VOBase, IVOIn {
		
		public string		uid;
		public string		userName;
		public string		imgUrl;
		public string		profileUrl;
		public string		firstName;
		public string		middleName;
		public string		lastName;
		public string		email;
		public string		gender;
		public string		birthdate;
		public string		countryCode;
		public string		languageCode;
		public string		locationId;
		public string		locationName;
		
		public PlayerSignUpVO()
		{
		
		}
		
		void IVOIn.PopulateFromSFObject(ISFSObject data)
		{
		    this.PopulateFromSFObject( data );
		}
		
	}
}
