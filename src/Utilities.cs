using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// Small shared helpers: saves kept as serialized text in PlayerPrefs, float comparison and a
/// wall-clock seconds count.
/// </summary>
public static class Utilities
{
	/// <summary>
	/// Serializes the data (ISerializable classes and plain types alike) to text under the key.
	/// </summary>
	public static void Save<T>( string Key, T Data )
	{
		DataContractSerializer Serializer = new DataContractSerializer( typeof( T ) );
		StringBuilder Text = new StringBuilder();
		using ( XmlWriter Writer = XmlWriter.Create( Text ) )
		{
			Serializer.WriteObject( Writer, Data );
		}
		PlayerPrefs.SetString( Key, Text.ToString() );
	}

	/// <summary>
	/// The default value (null for classes) when the key is missing or its text can't be read.
	/// </summary>
	public static T Load<T>( string Key )
	{
		if ( !PlayerPrefs.HasKey( Key ) )
		{
			return default( T );
		}
		try
		{
			DataContractSerializer Serializer = new DataContractSerializer( typeof( T ) );
			using ( XmlReader Reader = XmlReader.Create( new StringReader( PlayerPrefs.GetString( Key ) ) ) )
			{
				return (T)Serializer.ReadObject( Reader );
			}
		}
		catch ( Exception e )
		{
			Debug.LogWarning( "Unable to load " + Key + ": " + e.Message );
			return default( T );
		}
	}

	public static bool AreFloatsEqual( float a, float b )
	{
		return Math.Abs( a - b ) < 0.0001f;
	}

	/// <summary>
	/// Whole seconds since 1 January 1970 (UTC), so saved times still compare after a restart.
	/// </summary>
	public static int GetSeconds()
	{
		return (int)( DateTime.UtcNow - new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ) ).TotalSeconds;
	}
}
