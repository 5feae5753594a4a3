/*
 * Shared tab-header service, exported under its own type and ITabHeaderService, that adds one
 * bindable NewTabCommand to DeletableTabService. Whatever code assigns the command decides what it
 * does.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.Common.Applications.Tab;
using Torritix.Tuning.Common.Business;


namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Services
{
    [Export]
    [Export(typeof(ITabHeaderService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    class TabHeaderService : DeletableTabService, ITabHeaderService
    {
        #region Fields

        private const string C_Prop_NewTabCommand = "NewTabCommand";

        private ICommand FNewTabCommand;

        #endregion

        #region Properties

        public ICommand NewTabCommand
        {
            get
            {
                return FNewTabCommand;
            }

            set
            {
                // ReferenceEquals bypasses any equality the command type defines. Only a different
                // instance, including null, is stored and raises PropertyChanged.
                if (Object.ReferenceEquals(FNewTabCommand, value) == false)
                {
                    FNewTabCommand = value;
                    RaisePropertyChanged(C_Prop_NewTabCommand);
                }
            }
        }

        #endregion

        #region Ctor

        /// <summary>
        /// The constructor is parameterless and marked for import, so MEF builds the shared
        /// instance with no dependencies; NewTabCommand stays null until set.
        /// </summary>
        [ImportingConstructor]
        public TabHeaderService()
        {
        
        }

        #endregion
    }
}
