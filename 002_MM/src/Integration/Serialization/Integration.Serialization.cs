/*
 * XML shapes for three social API response formats, grouped under the namespaces MM, OK and VK,
 * for the adapters to read with XmlSerializer. Each root class names the root element it must
 * match. Several VK classes share the root "response" and both OK classes share "users", so the
 * caller decides the shape by the type it passes to the serializer. Array members without an
 * XmlArray wrapper bind to repeated child elements directly under the root, in document order.
 * Every value, ids and sizes included, is kept as a string, so no numeric parsing happens during
 * deserialization.
 */
using System.Xml.Serialization;

namespace Integration.Serialization.MM
{
	[XmlRootAttribute("response_users_getInfo")]
	public class ProfileResponse
	{
		/// <summary>
		/// Each &lt;user&gt; child of the root becomes one ProfileContent, and child elements the
		/// class does not name are skipped.
		/// </summary>
		[XmlElementAttribute("user")]
		public ProfileContent[] content
		{
			get;
			set;
		}
	}
	
	public class ProfileContent
	{
		[XmlElementAttribute("uid")]
		public string Uid
		{
			get;
			set;
		}
		
		[XmlElementAttribute("first_name")]
		public string FirstName
		{
			get;
			set;
		}
		
		[XmlElementAttribute("last_name")]
		public string LastName
		{
			get;
			set;
		}
		
		/// <summary>
		/// The three pic sizes map onto PhotoBig, PhotoMedium and PhotoSmall, which the adapters
		/// copy into SocialProfile.
		/// </summary>
		[XmlElementAttribute("pic_big")]
		public string PhotoBig
		{
			get;
			set;
		}
		
		[XmlElementAttribute("pic")]
		public string PhotoMedium
		{
			get;
			set;
		}

                [XmlElementAttribute("pic_small")]
                public string PhotoSmall
                {
                        get;
                        set;
                }
		
		[XmlElementAttribute("link")]
		public string UrlProfile
		{
			get;
			set;
		}
	}
	
	[XmlRootAttribute("response_friends_get")]
	public class FriendResponse
	{
		/// <summary>
		/// This is a public field, not a property, and XmlSerializer binds it the same way: the
		/// text of each &lt;user&gt; element becomes one uid string.
		/// </summary>
		[XmlElementAttribute("user")]
		public string[] uids;
	}
	
	[XmlRootAttribute("response_friends_getAppUsers")]
	public class AppFriendResponse
	{
		[XmlElementAttribute("user")]
		public string[] uids;
	}
}

namespace Integration.Serialization.OK
{
	[XmlRootAttribute("users")]
	public class ProfileResponse
	{
		[XmlElementAttribute("user")]
		public ProfileContent[] content
		{
			get;
			set;
		}
	}
	
	public class ProfileContent
	{
		[XmlElementAttribute("uid")]
		public string Uid
		{
			get;
			set;
		}
		
		[XmlElementAttribute("first_name")]
		public string FirstName
		{
			get;
			set;
		}
		
		[XmlElementAttribute("last_name")]
		public string LastName
		{
			get;
			set;
		}
		
		/// <summary>
		/// Here the sizes come from numbered elements: pic_3 is read as big, pic_2 as medium and
		/// pic_1 as small. These are the fields the OK adapter asks for.
		/// </summary>
		[XmlElementAttribute("pic_3")]
		public string PhotoBig
		{
			get;
			set;
		}
		
		[XmlElementAttribute("pic_2")]
		public string PhotoMedium
		{
			get;
			set;
		}
				
		[XmlElementAttribute("pic_1")]
		public string PhotoSmall
		{
			get;
			set;
		}
		
		[XmlElementAttribute("url_profile")]
		public string UrlProfile
		{
			get;
			set;
		}
	}
	
	/// <summary>
	/// This class shares its root name with ProfileResponse. The OK adapter rewrites several API
	/// roots to &lt;users&gt; before parsing.
	/// </summary>
	[XmlRootAttribute("users")]
	public class UidsResponse
	{
		[XmlElementAttribute("uid")]
		public string[] uids;
	}
}

namespace Integration.Serialization.VK
{
	[XmlRootAttribute("response")]
	public class ProfilesResponse
	{
		[XmlElementAttribute("user")]
		public User[] users;
	}
	
	public class User
	{
		/// <summary>
		/// No name is given, so the element name is the property name itself, which keeps the
		/// lowercase API spelling.
		/// </summary>
		[XmlElementAttribute]
		public string uid
		{
			get;
			set;
		}
		
		[XmlElementAttribute]
		public string first_name
		{			
			get;
			set;
		}
		
		[XmlElementAttribute]
		public string last_name
		{
			get;
			set;
		}
		
		[XmlElementAttribute]
		public string photo_big
		{
			get;
			set;
		}
		
		[XmlElementAttribute]
		public string photo_medium
		{
			get;
			set;
		}
		
		[XmlElementAttribute]
		public string photo
		{
			get;
			set;
		}
	}

	[XmlRootAttribute("response")]
	public class UidsResponse
	{
		[XmlElementAttribute("uid")]
		public string[] users;
	}
	
	// response to request "photos.getWallUploadServer"
	[XmlRootAttribute("response")]
	public class PhotosGetWallUploadServer
	{
		[XmlElement("upload_url")]
		public string UploadUrl;
		
		[XmlElement("aid")]
		public string Aid;
		
		[XmlElement("mid")]
		public string Mid;
	}

	// response to request "photos.saveWallPhoto"
	[XmlRootAttribute("response")]
	public class PhotosSaveWallPhoto
	{
		[XmlElement("photo")]
		public PhotoInfo Photo;
	}
	
	public class PhotoInfo
	{
		[XmlElement("pid")]
		public string Pid;
		
		[XmlElement("id")]
		public string Id;
		
		[XmlElement("aid")]
		public string Aid;
		
		[XmlElement("owner_id")]
		public string OwnerId;
		
		[XmlElement("src")]
		public string Src;
		
		[XmlElement("src_big")]
		public string SrcBig;
		
		[XmlElement("src_small")]
		public string SrcSmall;
		
		/// <summary>
		/// Width, height and created stay strings, and callers parse them if they need numbers.
		/// </summary>
		[XmlElement("width")]
		public string Width;
		
		[XmlElement("height")]
		public string Height;
		
		[XmlElement("text")]
		public string Text;
		
		[XmlElement("created")]
		public string Created;
	}
}
