/*
 * Builds the controller for a given page. Each GetController overload is chosen by the page's
 * static type and returns a new controller behind its interface. Several interfaces have paired
 * overloads that return either the standard or the Team implementation, such as LoginPage and
 * TeamLoginPage both giving an ILoginController. The factory itself is a lazily created singleton
 * reached through Instance. Its only state is that instance, so every call constructs a fresh
 * controller and passes extra arguments through unchanged.
 */
using DorteTec.Controller.Interfaces;
using DorteTec.Views;
using DorteTec.Views.Prenotazioni;
using DorteTec.Views.Team;
using DorteTec.Views.Utils;

namespace DorteTec.Controller
{
    public class ControllerFactory
    {
        /// <summary>
        /// Lock object shared by all threads to guard the first creation of _instance.
        /// </summary>
        private static readonly object _lock =new object();
        /// <summary>
        /// Stays null until the first read of Instance creates the single factory.
        /// </summary>
        private static ControllerFactory _instance = null;

        /// <summary>
        /// The private constructor means Instance is the only way to obtain a factory.
        /// </summary>
        private ControllerFactory()
        {
        }

        /// <summary>
        /// The outer null check skips the lock once the factory exists. The inner check stops two
        /// threads that both saw null from each creating a factory: the second thread to enter the
        /// lock finds _instance already set.
        /// </summary>
        public static ControllerFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance =new ControllerFactory();
                        }
                    }
                }
                return _instance;
            }
            
        }

        /// <summary>
        /// isRistoratore is passed unchanged to the controller; the factory does not read it.
        /// </summary>
        public ILoginController GetController(LoginPage view, bool isRistoratore)
        {
            return new LoginController(view, isRistoratore);
        }

        public ILoginController GetController(TeamLoginPage view, bool isRistoratore)
        {
            return new Team.TeamLoginController(view, isRistoratore);
        }

        public IClienteCameraController GetController(ClienteCameraPage view)
        {
            return new ClienteCameraController(view);
        }

        public IClienteCameraController GetController(TeamClienteCameraPage view)
        {
            return new Team.TeamClienteCameraController(view);
        }

        /// <summary>
        /// The mail given here becomes the email of the Cliente that
        /// CompletaRegistrazioneController saves.
        /// </summary>
        public ICompletaRegistrazioneController GetController(CompletaRegistrazionePage view, string mail)
        {
            return new CompletaRegistrazioneController(view, mail);
        }

        public IClienteHomeController GetController(ClienteHomePage view)
        {
            return new ClienteHomeController(view);
        }

        public IClienteHomeController GetController(TeamClienteHomePage view)
        {
            return new Team.TeamClienteHomeController(view);
        }

        public IDettaglioLocaleController GetController(DettaglioLocalePage view)
        {
            return new DettaglioLocaleController(view);
        }

        public IDettaglioLocaleController GetController(TeamDettaglioLocalePage view)
        {
            return new Team.TeamDettaglioLocaleController(view);
        }

        public IProfileController GetController(ProfilePage view)
        {
            return new ProfileController(view);
        }

        public ITopToolbarController GetController(TopToolbarLayout view)
        {
            return new TopToolbarController(view);
        }

        public IClienteLocaliController GetController(ClienteLocaliPage view)
        {
            return new ClienteLocaliController(view);
        }

        public IClienteLocaliController GetController(TeamClienteLocaliPage view)
        {
            return new Team.TeamClienteLocaliController(view);
        }

        /// <summary>
        /// The returned controller has no carousel set up until its caller invokes Init with the
        /// first-access flag.
        /// </summary>
        public IClienteTutorialController GetController(ClienteTutorialPage view)
        {
            return new ClienteTutorialController(view);
        }

        /// <summary>
        /// dettaglioLocalePage is optional and defaults to null, which is passed to the controller
        /// as is.
        /// </summary>
        public IRistoratoreCreaLocaleController GetController(RistoratoreCreaLocalePage view,
            DettaglioLocalePage dettaglioLocalePage = null)
        {
            return new RistoratoreCreaLocaleController(view, dettaglioLocalePage);
        }

        public IRistoratoreValidationController GetController(RistoratoreValidationPage view, string uid)
        {
            return new RistoratoreValidationController(view, uid);
        }

        public IRistoratoreCreaPastoController GetController(RistoratoreCreaPastoPage view,
            DettaglioLocalePage dettaglioLocalePage = null)
        {
            return new RistoratoreCreaPastoController(view, dettaglioLocalePage);
        }

        public IRistoratoreClientiController GetController(RistoratoreClientiPage view)
        {
            return new RistoratoreClientiController(view);
        }

        public ISideMenuController GetController(SideMenu view)
        {
            return new SideMenuController(view);
        }

        public IClienteCouponController GetController(ClienteCouponPage view)
        {
            return new ClienteCouponController(view);
        }

        public IStoriaController GetController(StoriaPage view)
        {
            return new StoriaController(view);
        }

        public ISegnalazioniController GetController(SegnalazioniPage view)
        {
            return new SegnalazioniController(view);
        }

        public IRistoratoreMenuController GetController(RistoratoreMenuPage view)
        {
            return new RistoratoreMenuController(view);
        }

        public IRistoratoreLocaleManagementController GetController(RistoratoreLocaleManagementPage view)
        {
            return new RistoratoreLocaleManagementController(view);
        }

        /// <summary>
        /// Unlike the creation overloads above, this one requires the detail page argument.
        /// </summary>
        public IRistoratoreGestisciFotoLocaleController GetController(RistoratoreGestisciFotoLocalePage view,
            DettaglioLocalePage dettaglioLocaleView)
        {
            return new RistoratoreGestisciFotoLocaleController(view, dettaglioLocaleView);
        }

        /// <summary>
        /// The reservation controllers come from the Prenotazioni namespace but share this
        /// factory's Instance like all the others.
        /// </summary>
        public IRistoratoreGestionePrenotazioniController GetController(RistoratoreGestionePrenotazioniPage view)
        {
            return new Prenotazioni.RistoratoreGestionePrenotazioniController(view);
        }

        public IClientePrenotaController GetController(ClientePrenotaPage view)
        {
            return new Prenotazioni.ClientePrenotaController(view);
        }

        public IClienteGestionePrenotazioniController GetController(ClienteGestionePrenotazioniPage view)
        {
            return new Prenotazioni.ClienteGestionePrenotazioniController(view);
        }
    }
}
