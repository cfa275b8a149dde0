/*
 * Builds repository names by joining the application name, the instance name and a suffix for the
 * type with underscores, after stripping '.vshost' from the application name.
 */
using System;
using System.Text.RegularExpressions;

namespace Fentavan.LaR
{
	public enum RepositoryType 
	{
		Logging,
		Reporting
	}
	
	public static class Util
	{
		private static string m_loggingRepExtension = "logging";
		private static string m_reporingRepExtension = "reporting";
		
		public static string GetRepositoryName(string applicationName,string instanceName, RepositoryType type)
		{
			// Null parts concatenate as empty text: a null application with instance 'A' and type
			// Logging gives '_A_logging'.
			return GetApplicationName(applicationName) + "_" + instanceName + "_" + Util.GetRepositoryExtenstion(type);
		}
		
		private static string GetApplicationName(string applicationName)
		{
			if( applicationName != null )
			{
				// The dot is a regex wildcard, so any character before 'vshost' is removed; for
				// example, 'App.vshost.exe' becomes 'App.exe'.
				Regex regexVSR = new Regex(".vshost");
				applicationName = regexVSR.Replace(applicationName,"");
			}
			return applicationName;
		}
		
		public static string GetRepositoryExtenstion(RepositoryType type)
		{
			switch(type )
			{
				case RepositoryType.Logging: return m_loggingRepExtension;
				case RepositoryType.Reporting: return m_reporingRepExtension;
				default: return null;
			}
		}
	}
}
