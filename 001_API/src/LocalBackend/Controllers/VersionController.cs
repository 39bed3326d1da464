/*
 * Answers GET api/version: the token must yield a JWT payload whose expiry has not passed and must
 * pass UserData.CheckToken, else 401, and any exception in these checks also gives 401. Only then
 * is the token stored in ControlMiddleware.Token and VersionCheck.CheckVersion's result returned.
 */
using LocalBackend.Data;
using LocalBackend.Middleware;
using Microsoft.AspNetCore.Mvc;

namespace LocalBackend.Controllers
{
    [Route("api/version")]
    [ApiController]
    public class VersionController : ControllerBase
    {
        // GET: api/version?token=...
        [HttpGet]
        public async Task<ActionResult<VersionCheckClass>> GetVersion(string token)
        {
            try
            {
                string payload = UserData.GetPayloadFromJwt(token);
                // The null test comes first, so a token without a payload never reaches
                // GetExpiryDateTime, because || stops at the first true operand.
                if (payload == null || UserData.IsTokenExpired(UserData.GetExpiryDateTime(payload)))
                {
                    return Unauthorized();
                }

                if (!await UserData.CheckToken(token))
                {
                    return Unauthorized();
                }
            }
            catch (Exception)
            {
                return Unauthorized();
            }

            ControlMiddleware.Token = token;
            return await VersionCheck.CheckVersion(token);
        }
    }
}
