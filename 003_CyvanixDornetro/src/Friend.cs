using System.Xml.Serialization;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Friend.
    /// </summary>
    public class Friend : Entity
    {
        /// <summary>
        /// Friend user.
        /// </summary>
        public User User;

        /// <summary>
        /// Friend <see cref="User.Id"/>.
        /// </summary>
        public new System.Guid Id
        {
            // Forwards to User, so reading or setting Id throws while User is null; it hides
            // Entity.Id, so code that uses the base type sees a different value.
            get { return User.Id; }
            set { User.Id = value; }
        }

        /// <summary>
        /// Friend limit status.
        /// </summary>
        public FriendStatus Status;

        /// <summary>
        /// Optional message.
        /// </summary>
        public string Message;
    }   
     
}
