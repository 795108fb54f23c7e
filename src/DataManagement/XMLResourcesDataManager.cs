using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace DataManagement
{
	/// <summary>
	/// Reads data stored as XML text files under Resources.
	/// </summary>
	public class XMLResourcesDataManager
	{
		/// <summary>
		/// The data in the file at the Resources path, or the type's default when there is none.
		/// </summary>
		public T LoadData<T>(string path)
		{
			TextAsset file = Resources.Load<TextAsset>(path);
			if (file == null)
			{
				return default(T);
			}
			using (var reader = new StringReader(file.text))
			{
				return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
			}
		}
	}
}
