using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Essentials;

namespace SelleLio.Helpers
{
    /// <summary>
    /// Use securestorage instead of preferences
    /// </summary>
    public class SecureStorageAccountStore
    {
        /// <summary>
        /// Saves all accounts to SecureStorage on device.
        /// </summary>
        public static async Task SaveAsync(Account account, string serviceId)
        {
            // get a list of all existing accounts and add the new
            var accounts = await FindAccountsForServiceAsync(serviceId);

            // if one exists with the same name, remove it
            accounts.RemoveAll(a => a.Username == account.Username);

            // Keeps at most one account per username; saving an existing username replaces that
            // entry.
            accounts.Add(account);

            var json = JsonConvert.SerializeObject(accounts);
            // The whole list is rewritten under serviceId on every save.
            await SecureStorage.SetAsync(serviceId, json);
        }

        /// <summary>
        /// Returns all accounts for the provided serviceId.
        /// </summary>
        public static async Task<List<Account>> FindAccountsForServiceAsync(string serviceId)
        {
            var data = await SecureStorage.GetAsync(serviceId);

            // Missing or unparsable stored data falls back to an empty list rather than throwing.
            try
            {
                return JsonConvert.DeserializeObject<List<Account>>(data);
            }
            catch
            {
                return new List<Account>();
            }
        }

        /// <summary>
        /// Migrates accounts from the Xamarin.Auth account store to this store
        /// </summary>
        public static async Task MigrateAllAccountsAsync(string serviceId, IEnumerable<Account> accountStoreAccounts)
        {
            var migrated = await SecureStorage.GetAsync("XamarinAuthAccountStoreMigrated");

            if (migrated == "1")
                return;

            // The flag is written before the merge, so a failure later in this method is not
            // retried on the next call.
            await SecureStorage.SetAsync("XamarinAuthAccountStoreMigrated", "1");

            // Get the list of accounts in the new account store
            var newAccounts = await FindAccountsForServiceAsync(serviceId);

            // then merge in the ones in the account store stuff if the username doesn't already exist
            foreach (var foundAccount in accountStoreAccounts)
            {
                // On a username clash the account already in secure storage wins, and the
                // Xamarin.Auth copy is dropped.
                if (!newAccounts.Any(a => a.Username == foundAccount.Username))
                {
                    newAccounts.Add(foundAccount);
                }
            }
            var json = JsonConvert.SerializeObject(newAccounts);

            await SecureStorage.SetAsync(serviceId, json);
        }
    }
}
