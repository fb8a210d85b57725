namespace ALVEDOR.Basics.Logging
{
    using System;
    using NLog;

    /// <summary>
    /// Logger of the suite over NLog; the name is the NLog logger name.
    /// </summary>
    public class NlogBasedLogger
    {
        private readonly Logger _logger;

        public NlogBasedLogger(string name)
        {
            _logger = LogManager.GetLogger(name);
        }

        public void Error(Exception exception, string message)
        {
            _logger.Error(exception, message);
        }
    }
}
