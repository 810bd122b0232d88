namespace Ixtenex.Asset.WebAPI.Models
{
    // The credentials UserLogin takes in the request body (JSON), so the password stays out of URLs and their logs.
    public class LoginModel
    {
        /// <summary>
        /// Either property is null when the body leaves it out; nothing here checks that.
        /// </summary>
        public string sLoginName { get; set; }
        public string sPassword { get; set; }
    }
}
