/*
 * Describes a user account on a device: name, password, level and whether it may be deleted.
 * Equality compares all four values, including subclasses through the as-cast, and the hash
 * combines the same four, so equal instances hash equally.
 */
namespace VideoSource
{
    public class UserOptions
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public int Level { get; set; }
        public bool CanBeDeleted { get; set; }

        public override bool Equals(object obj)
        {
            UserOptions other = obj as UserOptions;
            return other != null &&
                other.Username == Username &&
                other.Password == Password &&
                other.Level == Level &&
                other.CanBeDeleted == CanBeDeleted;
        }

        /// <summary>
        /// Username and Password must be non-null here, since GetHashCode is called on them
        /// directly.
        /// </summary>
        public override int GetHashCode()
        {
            return CanBeDeleted.GetHashCode() ^
                Level.GetHashCode() ^
                Username.GetHashCode() ^
                Password.GetHashCode();
        }

        /// <summary>
        /// Example: "UserOptions(Username=admin, Password=1234, Level=1, CanBeDeleted=False)"; the
        /// runtime type name is used, so a subclass shows its own name, and the password appears in
        /// the text.
        /// </summary>
        public override string ToString()
        {
            var res = new System.Text.StringBuilder();
            res.AppendFormat("{0}(", GetType().Name);
            res.AppendFormat("{0}={1}", nameof(Username), Username);
            res.AppendFormat(", {0}={1}", nameof(Password), Password);
            res.AppendFormat(", {0}={1}", nameof(Level), Level);
            res.AppendFormat(", {0}={1}", nameof(CanBeDeleted), CanBeDeleted);
            res.Append(")");
            return res.ToString();
        }
    }
}
