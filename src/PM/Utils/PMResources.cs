using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PM.Utils
{
	/// <summary>
	/// The resource manager's index: every registered resource by tag, and whether URL resources are cached
	/// only on demand.
	/// </summary>
	public static class PMResources
	{
		public class PMResource
		{
			public string path;
			public PMNResourceType type;
			public PMNResourcePlace place;
		}

		/// <summary>
		/// Written as text: a first line "cacheOnlyOnDemand=True", then a line a resource with its tag, type,
		/// place and path separated by tabs.
		/// </summary>
		public class PMResourcesInfo
		{
			public Dictionary<string, PMResource> resources = new Dictionary<string, PMResource>();
			public bool cacheOnlyOnDemand;

			public bool Serialize(string path)
			{
				try
				{
					var lines = new List<string> { "cacheOnlyOnDemand=" + cacheOnlyOnDemand };
					lines.AddRange(resources.Select(r => string.Join("\t", new[] { r.Key, r.Value.type.ToString(), r.Value.place.ToString(), r.Value.path })));
					File.WriteAllLines(path, lines.ToArray());
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}

			public bool DeserializeAndLoad(string path)
			{
				try
				{
					string[] lines = File.ReadAllLines(path);
					cacheOnlyOnDemand = bool.Parse(lines[0].Substring("cacheOnlyOnDemand=".Length));
					resources = new Dictionary<string, PMResource>();
					foreach (string line in lines.Skip(1).Where(l => l.Length > 0))
					{
						string[] fields = line.Split('\t');
						resources[fields[0]] = new PMResource
						{
							type = (PMNResourceType)Enum.Parse(typeof(PMNResourceType), fields[1]),
							place = (PMNResourcePlace)Enum.Parse(typeof(PMNResourcePlace), fields[2]),
							path = fields[3]
						};
					}
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}
	}

	/// <summary>Where a resource comes from.</summary>
	public enum PMNResourcePlace
	{
		url,
		unity_resource,
		normal_file
	}

	public enum PMNResourceType
	{
		texture,
		other
	}

	public delegate void PMNAction<T>(T arg);

	public delegate void PMNAction<T1, T2>(T1 arg1, T2 arg2);

	public static class PMUtils
	{
		public static string PersistentDataPath
		{
			get { return UnityEngine.Application.persistentDataPath; }
		}

		public static readonly char DirSeparator = Path.DirectorySeparatorChar;
	}
}
