// Stand-in for Xamarin.Auth's account store, which is not served here. The app only reads the old
// on-device store once, to move its accounts into SecureStorage; nothing in the app saves into it,
// so this store has no Save and always starts (and stays) empty.
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Auth
{
    public class Account
    {
        public string Username { get; set; }

        // Get-only: a collection initializer fills it, and Newtonsoft.Json fills the existing instance.
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    public class AccountStore
    {
        public static AccountStore Create()
        {
            return new AccountStore();
        }

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            return Enumerable.Empty<Account>();
        }
    }
}
