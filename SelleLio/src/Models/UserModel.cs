namespace SelleLio.Models
{
    /// <summary>
    /// The signed-in user and what they may do.
    /// </summary>
    public class UserModel
    {
        public int Id { get; set; }
        public PermissionsModel Permissions { get; set; }
    }
}
