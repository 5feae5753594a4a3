// Stand-in for the suite framework's integration service: modules hand commands to each other
// through it.
using System.Collections.Generic;

namespace Torritix.Tuning.Common.Business.Integration
{
    /// <summary>
    /// A module part that takes commands from other modules.
    /// </summary>
    public interface IIntegration
    {
        /// <summary>True when IntegrateProcess handles aCommand.</summary>
        bool IsSupportedCommand(object aCommand);

        /// <summary>Handles aCommand with its data aMessage.</summary>
        object IntegrateProcess(object aCommand, object aMessage);
    }

    /// <summary>
    /// The process-wide register of integrations.
    /// </summary>
    public sealed class IntegrationService
    {
        #region Fields

        private static readonly IntegrationService FInstance = new IntegrationService();
        private readonly List<IIntegration> FIntegrations = new List<IIntegration>();

        #endregion

        private IntegrationService()
        {
        }

        /// <summary>
        /// The one instance.
        /// </summary>
        public static IntegrationService Instance
        {
            get { return FInstance; }
        }

        /// <summary>
        /// The registered integrations, in registration order (a copy).
        /// </summary>
        public IReadOnlyList<IIntegration> Integrations
        {
            get
            {
                lock (FIntegrations)
                {
                    return FIntegrations.ToArray();
                }
            }
        }

        /// <summary>
        /// Registers aIntegration (once).
        /// </summary>
        public void RegisterIntergration(IIntegration aIntegration)
        {
            lock (FIntegrations)
            {
                if (aIntegration != null && !FIntegrations.Contains(aIntegration))
                {
                    FIntegrations.Add(aIntegration);
                }
            }
        }

        /// <summary>
        /// Drops aIntegration (e.g. of a module that was shut down); false when it was not registered.
        /// </summary>
        public bool Unregister(IIntegration aIntegration)
        {
            lock (FIntegrations)
            {
                return FIntegrations.Remove(aIntegration);
            }
        }

        /// <summary>
        /// Hands aCommand and aMessage to every registered integration that supports aCommand;
        /// returns how many did.
        /// </summary>
        public int Integrate(object aCommand, object aMessage)
        {
            int lCount = 0;
            foreach (IIntegration lIntegration in Integrations)
            {
                if (lIntegration.IsSupportedCommand(aCommand))
                {
                    lIntegration.IntegrateProcess(aCommand, aMessage);
                    lCount++;
                }
            }
            return lCount;
        }
    }
}
