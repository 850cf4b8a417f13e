// Stand-in for SimpleOTP's OTPCode (the package is not served here): one generated code.
namespace SimpleOTP.Models
{
    public class OTPCode
    {
        public int Code { get; set; }

        /// <summary>
        /// The code as text, zero-padded by the format.
        /// </summary>
        public string GetCode(string format = "000000") => Code.ToString(format);
    }
}
