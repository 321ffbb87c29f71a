namespace BrilaRex {
    public class ConnectStateCode
    {
        public const short Connect = 101;
        /// <summary>
        /// OnDisconnected uses Exception for DisType.Exception and Disconnect for every other
        /// DisType.
        /// </summary>
        public const short Exception = 102;
        public const short Disconnect = 103;
		public const short NetDefaultMax = 150;
		/// <summary>
		/// tcp服务器发来心跳
		/// </summary>
		public const short TCPHeartMessage = 200;
		/// <summary>
		/// 废弃
		/// </summary>
		public const short DceHeartMessage = 1053;
		/// <summary>
		/// 废弃
		/// </summary>
		public const short DseHeartMessage = 2084;
		/// <summary>
		/// UDTL服务器发来确认信息
		/// </summary>
		public const short ConfirmMessage=300;
		/// <summary>
		/// UDTL服务器发来心跳
		/// </summary>
		public const short UDTHeartMessage = 301;
		public const short UDTLHNullMessage=302;
    }
}
