/*
 * Holds a parsed receiver link: connection ID, encryption key and trimmed target name.
 */
namespace CalteRix.Mobile.Models
{
    public class ReceiverInfo
    {
        public string EncryptionKey { get; set; }
        public string ConnectionId { get; set; }
        public string Target { get; set; }
    }
}
