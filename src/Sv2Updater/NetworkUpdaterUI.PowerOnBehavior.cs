/*
 * Declares a private three-value choice for power-on behavior inside the updater form: stay off,
 * turn on, or keep the last state.
 */
using System.Windows.Forms;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.ServiceProcess;
using Matrox;
using log4net;
using log4net.Repository.Hierarchy;
using System.Security.Cryptography.X509Certificates;


namespace Sv2Updater
{
    public partial class NetworkUpdaterUI : System.Windows.Forms.Form
    {
        private enum PowerOnBehaviorOptions
        {
            StayOff,
            TurnOn,
            LastState
        }
    }
}
