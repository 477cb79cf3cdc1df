// STAND-IN for the client of the game server, which is not rebuilt here. It only logs each call
// (logger "QPServiceAPI") so that its callers can run; no score moves on any game server.
using log4net;

namespace QPServiceAPI
{
    public class SocketAPI
    {
        private static readonly ILog logger = LogManager.GetLogger("QPServiceAPI");
        private readonly string ip;
        private readonly int port;

        public SocketAPI(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
        }

        public void SocketUserUpDownScore(string accounts, string password, int userId, long score, string sign, int type)
        {
            logger.Info(string.Format("SocketUserUpDownScore {0}:{1} userId={2} score={3} type={4}", ip, port, userId, score, type));
        }
    }
}
