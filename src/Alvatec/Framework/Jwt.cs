/*
 * Extension methods on a parsed JWT for reading a claim's value and checking expiry against the
 * current UTC time.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using Microsoft.IdentityModel.Tokens;
using System.Security.Claims;

namespace Alvatec.Framework
{
	public static class Jwt
	{
		public static string GetClaim(this JwtSecurityToken token, string key)
		{
			var keyValuePair = token.Claims.ToList();
			for (int i = 0; i < keyValuePair.Count; i++)
			{
				// Type match is exact and case-sensitive; the first matching claim wins.
				if (keyValuePair[i].Type == key)
				{
					return keyValuePair[i].Value;
				}
			}
			return null;
		}

        public static bool IsExpired(this JwtSecurityToken token)
        {
            return (DateTime.UtcNow > token.ValidTo);
        }

    }

}
