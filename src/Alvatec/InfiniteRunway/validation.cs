using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;

namespace Alvatec.InfiniteRunway
{
}
