namespace DorteTec.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Build.Tasks.StronglyTypedResourceBuilder", "15.1.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Lang {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Lang() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DorteTec.Resources.Lang", typeof(Lang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string _string {
            get {
                return ResourceManager.GetString("string", resourceCulture);
            }
        }
        
        public static string Accept {
            get {
                return ResourceManager.GetString("Accept", resourceCulture);
            }
        }
        
        public static string AcceptReservation {
            get {
                return ResourceManager.GetString("AcceptReservation", resourceCulture);
            }
        }
        
        public static string AcceptReservationAlert {
            get {
                return ResourceManager.GetString("AcceptReservationAlert", resourceCulture);
            }
        }
        
        public static string AccountDeletion {
            get {
                return ResourceManager.GetString("AccountDeletion", resourceCulture);
            }
        }
        
        public static string AccountDeletionTutorial {
            get {
                return ResourceManager.GetString("AccountDeletionTutorial", resourceCulture);
            }
        }
        
        public static string AccountDeletionWarning {
            get {
                return ResourceManager.GetString("AccountDeletionWarning", resourceCulture);
            }
        }
        
        public static string ActiveReservations {
            get {
                return ResourceManager.GetString("ActiveReservations", resourceCulture);
            }
        }
        
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        public static string AddDiscount {
            get {
                return ResourceManager.GetString("AddDiscount", resourceCulture);
            }
        }
        
        public static string Address {
            get {
                return ResourceManager.GetString("Address", resourceCulture);
            }
        }
        
        public static string AddressError {
            get {
                return ResourceManager.GetString("AddressError", resourceCulture);
            }
        }
        
        public static string AddToProfile {
            get {
                return ResourceManager.GetString("AddToProfile", resourceCulture);
            }
        }
        
        public static string And {
            get {
                return ResourceManager.GetString("And", resourceCulture);
            }
        }
        
        public static string Aperitivo {
            get {
                return ResourceManager.GetString("Aperitivo", resourceCulture);
            }
        }
        
        public static string AperitivoToday {
            get {
                return ResourceManager.GetString("AperitivoToday", resourceCulture);
            }
        }
        
        public static string Area {
            get {
                return ResourceManager.GetString("Area", resourceCulture);
            }
        }
        
        public static string AtLeastCategoriaAttivita {
            get {
                return ResourceManager.GetString("AtLeastCategoriaAttivita", resourceCulture);
            }
        }
        
        public static string AtLeastTipoCucina {
            get {
                return ResourceManager.GetString("AtLeastTipoCucina", resourceCulture);
            }
        }
        
        public static string AuthError {
            get {
                return ResourceManager.GetString("AuthError", resourceCulture);
            }
        }
        
        public static string AvailableSits {
            get {
                return ResourceManager.GetString("AvailableSits", resourceCulture);
            }
        }
        
        public static string Bar {
            get {
                return ResourceManager.GetString("Bar", resourceCulture);
            }
        }
        
        public static string Beer {
            get {
                return ResourceManager.GetString("Beer", resourceCulture);
            }
        }
        
        public static string BeforeNext {
            get {
                return ResourceManager.GetString("BeforeNext", resourceCulture);
            }
        }
        
        public static string BestDiscount {
            get {
                return ResourceManager.GetString("BestDiscount", resourceCulture);
            }
        }
        
        public static string BestToday {
            get {
                return ResourceManager.GetString("BestToday", resourceCulture);
            }
        }
        
        public static string Call {
            get {
                return ResourceManager.GetString("Call", resourceCulture);
            }
        }
        
        public static string CameraAccessFailed {
            get {
                return ResourceManager.GetString("CameraAccessFailed", resourceCulture);
            }
        }
        
        public static string Categorie {
            get {
                return ResourceManager.GetString("Categorie", resourceCulture);
            }
        }
        
        public static string Cena {
            get {
                return ResourceManager.GetString("Cena", resourceCulture);
            }
        }
        
        public static string CenaToday {
            get {
                return ResourceManager.GetString("CenaToday", resourceCulture);
            }
        }
        
        public static string Cerca {
            get {
                return ResourceManager.GetString("Cerca", resourceCulture);
            }
        }
        
        public static string Change {
            get {
                return ResourceManager.GetString("Change", resourceCulture);
            }
        }
        
        public static string ChangePassword {
            get {
                return ResourceManager.GetString("ChangePassword", resourceCulture);
            }
        }
        
        public static string ChangePasswordMail {
            get {
                return ResourceManager.GetString("ChangePasswordMail", resourceCulture);
            }
        }
        
        public static string CognomeCompletaAccount {
            get {
                return ResourceManager.GetString("CognomeCompletaAccount", resourceCulture);
            }
        }
        
        public static string Colazione {
            get {
                return ResourceManager.GetString("Colazione", resourceCulture);
            }
        }
        
        public static string Comune {
            get {
                return ResourceManager.GetString("Comune", resourceCulture);
            }
        }
        
        public static string Contacts {
            get {
                return ResourceManager.GetString("Contacts", resourceCulture);
            }
        }
        
        public static string ContinueWithGoogle {
            get {
                return ResourceManager.GetString("ContinueWithGoogle", resourceCulture);
            }
        }
        
        public static string CreatedLocale {
            get {
                return ResourceManager.GetString("CreatedLocale", resourceCulture);
            }
        }
        
        public static string CreateReservationSlot {
            get {
                return ResourceManager.GetString("CreateReservationSlot", resourceCulture);
            }
        }
        
        public static string Cucine {
            get {
                return ResourceManager.GetString("Cucine", resourceCulture);
            }
        }
        
        public static string CurrentSitsOccupied {
            get {
                return ResourceManager.GetString("CurrentSitsOccupied", resourceCulture);
            }
        }
        
        public static string Customers {
            get {
                return ResourceManager.GetString("Customers", resourceCulture);
            }
        }
        
        public static string CustomGift {
            get {
                return ResourceManager.GetString("CustomGift", resourceCulture);
            }
        }
        
        public static string DataNascitaCompletaAccount {
            get {
                return ResourceManager.GetString("DataNascitaCompletaAccount", resourceCulture);
            }
        }
        
        public static string DateTimeError {
            get {
                return ResourceManager.GetString("DateTimeError", resourceCulture);
            }
        }
        
        public static string Day {
            get {
                return ResourceManager.GetString("Day", resourceCulture);
            }
        }
        
        public static string DaysError {
            get {
                return ResourceManager.GetString("DaysError", resourceCulture);
            }
        }
        
        public static string DeleteAccount {
            get {
                return ResourceManager.GetString("DeleteAccount", resourceCulture);
            }
        }
        
        public static string DeleteDiscount {
            get {
                return ResourceManager.GetString("DeleteDiscount", resourceCulture);
            }
        }
        
        public static string DiscontConstraints {
            get {
                return ResourceManager.GetString("DiscontConstraints", resourceCulture);
            }
        }
        
        public static string DiscountTutorial {
            get {
                return ResourceManager.GetString("DiscountTutorial", resourceCulture);
            }
        }
        
        public static string Distance {
            get {
                return ResourceManager.GetString("Distance", resourceCulture);
            }
        }
        
        public static string Done {
            get {
                return ResourceManager.GetString("Done", resourceCulture);
            }
        }
        
        public static string EditAccount {
            get {
                return ResourceManager.GetString("EditAccount", resourceCulture);
            }
        }
        
        public static string EditLocale {
            get {
                return ResourceManager.GetString("EditLocale", resourceCulture);
            }
        }
        
        public static string EditPassword {
            get {
                return ResourceManager.GetString("EditPassword", resourceCulture);
            }
        }
        
        public static string End {
            get {
                return ResourceManager.GetString("End", resourceCulture);
            }
        }
        
        public static string EndTime {
            get {
                return ResourceManager.GetString("EndTime", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        public static string FastFood {
            get {
                return ResourceManager.GetString("FastFood", resourceCulture);
            }
        }
        
        public static string Favourites {
            get {
                return ResourceManager.GetString("Favourites", resourceCulture);
            }
        }
        
        public static string FeedbackTutorial {
            get {
                return ResourceManager.GetString("FeedbackTutorial", resourceCulture);
            }
        }
        
        public static string Find {
            get {
                return ResourceManager.GetString("Find", resourceCulture);
            }
        }
        
        public static string Fish {
            get {
                return ResourceManager.GetString("Fish", resourceCulture);
            }
        }
        
        public static string ForTomorrow {
            get {
                return ResourceManager.GetString("ForTomorrow", resourceCulture);
            }
        }
        
        public static string Friday {
            get {
                return ResourceManager.GetString("Friday", resourceCulture);
            }
        }
        
        public static string GalleryAccessFailed {
            get {
                return ResourceManager.GetString("GalleryAccessFailed", resourceCulture);
            }
        }
        
        public static string GenerateCoupon {
            get {
                return ResourceManager.GetString("GenerateCoupon", resourceCulture);
            }
        }
        
        public static string Gifts {
            get {
                return ResourceManager.GetString("Gifts", resourceCulture);
            }
        }
        
        public static string GiftsTutorial {
            get {
                return ResourceManager.GetString("GiftsTutorial", resourceCulture);
            }
        }
        
        public static string Highlighted {
            get {
                return ResourceManager.GetString("Highlighted", resourceCulture);
            }
        }
        
        public static string Home {
            get {
                return ResourceManager.GetString("Home", resourceCulture);
            }
        }
        
        public static string HowMany {
            get {
                return ResourceManager.GetString("HowMany", resourceCulture);
            }
        }
        
        public static string IDAppleNoMailWarning {
            get {
                return ResourceManager.GetString("IDAppleNoMailWarning", resourceCulture);
            }
        }
        
        public static string ImageLocaleTutorial {
            get {
                return ResourceManager.GetString("ImageLocaleTutorial", resourceCulture);
            }
        }
        
        public static string ImageMissingError {
            get {
                return ResourceManager.GetString("ImageMissingError", resourceCulture);
            }
        }
        
        public static string ImageSaved {
            get {
                return ResourceManager.GetString("ImageSaved", resourceCulture);
            }
        }
        
        public static string ImageSavedError {
            get {
                return ResourceManager.GetString("ImageSavedError", resourceCulture);
            }
        }
        
        public static string InfoSlotRequest {
            get {
                return ResourceManager.GetString("InfoSlotRequest", resourceCulture);
            }
        }
        
        public static string InsertReservationData {
            get {
                return ResourceManager.GetString("InsertReservationData", resourceCulture);
            }
        }
        
        public static string InstagramLink {
            get {
                return ResourceManager.GetString("InstagramLink", resourceCulture);
            }
        }
        
        public static string InstagramUsername {
            get {
                return ResourceManager.GetString("InstagramUsername", resourceCulture);
            }
        }
        
        public static string Locale {
            get {
                return ResourceManager.GetString("Locale", resourceCulture);
            }
        }
        
        public static string LocaleName {
            get {
                return ResourceManager.GetString("LocaleName", resourceCulture);
            }
        }
        
        public static string LocaleNameExample {
            get {
                return ResourceManager.GetString("LocaleNameExample", resourceCulture);
            }
        }
        
        public static string LocaleNamePlaceholder {
            get {
                return ResourceManager.GetString("LocaleNamePlaceholder", resourceCulture);
            }
        }
        
        public static string LocaleNome {
            get {
                return ResourceManager.GetString("LocaleNome", resourceCulture);
            }
        }
        
        public static string LocaleNomeExample {
            get {
                return ResourceManager.GetString("LocaleNomeExample", resourceCulture);
            }
        }
        
        public static string Localita {
            get {
                return ResourceManager.GetString("Localita", resourceCulture);
            }
        }
        
        public static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        public static string LoginAsAdmin {
            get {
                return ResourceManager.GetString("LoginAsAdmin", resourceCulture);
            }
        }
        
        public static string LoginAsCliente {
            get {
                return ResourceManager.GetString("LoginAsCliente", resourceCulture);
            }
        }
        
        public static string LoginAsManager {
            get {
                return ResourceManager.GetString("LoginAsManager", resourceCulture);
            }
        }
        
        public static string MailToVerify {
            get {
                return ResourceManager.GetString("MailToVerify", resourceCulture);
            }
        }
        
        public static string MailToVerifyError {
            get {
                return ResourceManager.GetString("MailToVerifyError", resourceCulture);
            }
        }
        
        public static string ManageDiscounts {
            get {
                return ResourceManager.GetString("ManageDiscounts", resourceCulture);
            }
        }
        
        public static string ManageLocalePhotos {
            get {
                return ResourceManager.GetString("ManageLocalePhotos", resourceCulture);
            }
        }
        
        public static string ManageReservations {
            get {
                return ResourceManager.GetString("ManageReservations", resourceCulture);
            }
        }
        
        public static string MandatoryCompletaAccount {
            get {
                return ResourceManager.GetString("MandatoryCompletaAccount", resourceCulture);
            }
        }
        
        public static string Map {
            get {
                return ResourceManager.GetString("Map", resourceCulture);
            }
        }
        
        public static string MapZoomTutorial {
            get {
                return ResourceManager.GetString("MapZoomTutorial", resourceCulture);
            }
        }
        
        public static string Meat {
            get {
                return ResourceManager.GetString("Meat", resourceCulture);
            }
        }
        
        public static string MissingInfoError {
            get {
                return ResourceManager.GetString("MissingInfoError", resourceCulture);
            }
        }
        
        public static string MissingPasswordEliminateProfileError {
            get {
                return ResourceManager.GetString("MissingPasswordEliminateProfileError", resourceCulture);
            }
        }
        
        public static string Monday {
            get {
                return ResourceManager.GetString("Monday", resourceCulture);
            }
        }
        
        public static string MostPopulars {
            get {
                return ResourceManager.GetString("MostPopulars", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string NearToYou {
            get {
                return ResourceManager.GetString("NearToYou", resourceCulture);
            }
        }
        
        public static string Neighborhood {
            get {
                return ResourceManager.GetString("Neighborhood", resourceCulture);
            }
        }
        
        public static string NeighborhoodExample {
            get {
                return ResourceManager.GetString("NeighborhoodExample", resourceCulture);
            }
        }
        
        public static string New {
            get {
                return ResourceManager.GetString("New", resourceCulture);
            }
        }
        
        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string NoCouponLabel {
            get {
                return ResourceManager.GetString("NoCouponLabel", resourceCulture);
            }
        }
        
        public static string NoDiscount {
            get {
                return ResourceManager.GetString("NoDiscount", resourceCulture);
            }
        }
        
        public static string NoDiscountToday {
            get {
                return ResourceManager.GetString("NoDiscountToday", resourceCulture);
            }
        }
        
        public static string NoInternet {
            get {
                return ResourceManager.GetString("NoInternet", resourceCulture);
            }
        }
        
        public static string NoLocali {
            get {
                return ResourceManager.GetString("NoLocali", resourceCulture);
            }
        }
        
        public static string NomeCompletaAccount {
            get {
                return ResourceManager.GetString("NomeCompletaAccount", resourceCulture);
            }
        }
        
        public static string OmaggiToday {
            get {
                return ResourceManager.GetString("OmaggiToday", resourceCulture);
            }
        }
        
        public static string Or {
            get {
                return ResourceManager.GetString("Or", resourceCulture);
            }
        }
        
        public static string OrderBy {
            get {
                return ResourceManager.GetString("OrderBy", resourceCulture);
            }
        }
        
        public static string PasswordConstraints {
            get {
                return ResourceManager.GetString("PasswordConstraints", resourceCulture);
            }
        }
        
        public static string PasswordsMismatchError {
            get {
                return ResourceManager.GetString("PasswordsMismatchError", resourceCulture);
            }
        }
        
        public static string PastedLink {
            get {
                return ResourceManager.GetString("PastedLink", resourceCulture);
            }
        }
        
        public static string Pasti {
            get {
                return ResourceManager.GetString("Pasti", resourceCulture);
            }
        }
        
        public static string Pasto {
            get {
                return ResourceManager.GetString("Pasto", resourceCulture);
            }
        }
        
        public static string PastoAlreadyExistsError {
            get {
                return ResourceManager.GetString("PastoAlreadyExistsError", resourceCulture);
            }
        }
        
        public static string PendingLocale {
            get {
                return ResourceManager.GetString("PendingLocale", resourceCulture);
            }
        }
        
        public static string PendingReservationRequests {
            get {
                return ResourceManager.GetString("PendingReservationRequests", resourceCulture);
            }
        }
        
        public static string PercentageDiscountError {
            get {
                return ResourceManager.GetString("PercentageDiscountError", resourceCulture);
            }
        }
        
        public static string PercentageDiscounts {
            get {
                return ResourceManager.GetString("PercentageDiscounts", resourceCulture);
            }
        }
        
        public static string PercentageDiscountsTutorial {
            get {
                return ResourceManager.GetString("PercentageDiscountsTutorial", resourceCulture);
            }
        }
        
        public static string PercentageOnTotal {
            get {
                return ResourceManager.GetString("PercentageOnTotal", resourceCulture);
            }
        }
        
        public static string PersistentLogin {
            get {
                return ResourceManager.GetString("PersistentLogin", resourceCulture);
            }
        }
        
        public static string PhoneCallError {
            get {
                return ResourceManager.GetString("PhoneCallError", resourceCulture);
            }
        }
        
        public static string PhoneNumber {
            get {
                return ResourceManager.GetString("PhoneNumber", resourceCulture);
            }
        }
        
        public static string Pizze {
            get {
                return ResourceManager.GetString("Pizze", resourceCulture);
            }
        }
        
        public static string Pizzeria {
            get {
                return ResourceManager.GetString("Pizzeria", resourceCulture);
            }
        }
        
        public static string Poke {
            get {
                return ResourceManager.GetString("Poke", resourceCulture);
            }
        }
        
        public static string Pranzo {
            get {
                return ResourceManager.GetString("Pranzo", resourceCulture);
            }
        }
        
        public static string PranzoToday {
            get {
                return ResourceManager.GetString("PranzoToday", resourceCulture);
            }
        }
        
        public static string Privacy {
            get {
                return ResourceManager.GetString("Privacy", resourceCulture);
            }
        }
        
        public static string Privacy1Label {
            get {
                return ResourceManager.GetString("Privacy1Label", resourceCulture);
            }
        }
        
        public static string Privacy2Label {
            get {
                return ResourceManager.GetString("Privacy2Label", resourceCulture);
            }
        }
        
        public static string Profile {
            get {
                return ResourceManager.GetString("Profile", resourceCulture);
            }
        }
        
        public static string Provincia {
            get {
                return ResourceManager.GetString("Provincia", resourceCulture);
            }
        }
        
        public static string RapidFilters {
            get {
                return ResourceManager.GetString("RapidFilters", resourceCulture);
            }
        }
        
        public static string Refuse {
            get {
                return ResourceManager.GetString("Refuse", resourceCulture);
            }
        }
        
        public static string RefusedLocaleError {
            get {
                return ResourceManager.GetString("RefusedLocaleError", resourceCulture);
            }
        }
        
        public static string RefuseReservation {
            get {
                return ResourceManager.GetString("RefuseReservation", resourceCulture);
            }
        }
        
        public static string RefuseReservationAlert {
            get {
                return ResourceManager.GetString("RefuseReservationAlert", resourceCulture);
            }
        }
        
        public static string RegistrationServerError {
            get {
                return ResourceManager.GetString("RegistrationServerError", resourceCulture);
            }
        }
        
        public static string RemainingPostAccept {
            get {
                return ResourceManager.GetString("RemainingPostAccept", resourceCulture);
            }
        }
        
        public static string RemovedFromProfile {
            get {
                return ResourceManager.GetString("RemovedFromProfile", resourceCulture);
            }
        }
        
        public static string RemoveFromProfile {
            get {
                return ResourceManager.GetString("RemoveFromProfile", resourceCulture);
            }
        }
        
        public static string Reports {
            get {
                return ResourceManager.GetString("Reports", resourceCulture);
            }
        }
        
        public static string ReservableTime {
            get {
                return ResourceManager.GetString("ReservableTime", resourceCulture);
            }
        }
        
        public static string ReservationDetails {
            get {
                return ResourceManager.GetString("ReservationDetails", resourceCulture);
            }
        }
        
        public static string ReservationRequests {
            get {
                return ResourceManager.GetString("ReservationRequests", resourceCulture);
            }
        }
        
        public static string Reservations {
            get {
                return ResourceManager.GetString("Reservations", resourceCulture);
            }
        }
        
        public static string ReservationSlots {
            get {
                return ResourceManager.GetString("ReservationSlots", resourceCulture);
            }
        }
        
        public static string ReservationSlotsManagement {
            get {
                return ResourceManager.GetString("ReservationSlotsManagement", resourceCulture);
            }
        }
        
        public static string Reserve {
            get {
                return ResourceManager.GetString("Reserve", resourceCulture);
            }
        }
        
        public static string ReserveThisDay {
            get {
                return ResourceManager.GetString("ReserveThisDay", resourceCulture);
            }
        }
        
        public static string ReserveThisSlot {
            get {
                return ResourceManager.GetString("ReserveThisSlot", resourceCulture);
            }
        }
        
        public static string Restaurant {
            get {
                return ResourceManager.GetString("Restaurant", resourceCulture);
            }
        }
        
        public static string Rules {
            get {
                return ResourceManager.GetString("Rules", resourceCulture);
            }
        }
        
        public static string Saturday {
            get {
                return ResourceManager.GetString("Saturday", resourceCulture);
            }
        }
        
        public static string SaveImage {
            get {
                return ResourceManager.GetString("SaveImage", resourceCulture);
            }
        }
        
        public static string Scatta {
            get {
                return ResourceManager.GetString("Scatta", resourceCulture);
            }
        }
        
        public static string ScontiToday {
            get {
                return ResourceManager.GetString("ScontiToday", resourceCulture);
            }
        }
        
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        public static string SearchBarLocaliPlaceholder {
            get {
                return ResourceManager.GetString("SearchBarLocaliPlaceholder", resourceCulture);
            }
        }
        
        public static string SecondaryImagesCountLimit {
            get {
                return ResourceManager.GetString("SecondaryImagesCountLimit", resourceCulture);
            }
        }
        
        public static string SeeOthers {
            get {
                return ResourceManager.GetString("SeeOthers", resourceCulture);
            }
        }
        
        public static string Segnalazioni {
            get {
                return ResourceManager.GetString("Segnalazioni", resourceCulture);
            }
        }
        
        public static string SelectAll {
            get {
                return ResourceManager.GetString("SelectAll", resourceCulture);
            }
        }
        
        public static string SelectDays {
            get {
                return ResourceManager.GetString("SelectDays", resourceCulture);
            }
        }
        
        public static string SelectLocalita {
            get {
                return ResourceManager.GetString("SelectLocalita", resourceCulture);
            }
        }
        
        public static string SelectPasto {
            get {
                return ResourceManager.GetString("SelectPasto", resourceCulture);
            }
        }
        
        public static string Send {
            get {
                return ResourceManager.GetString("Send", resourceCulture);
            }
        }
        
        public static string SessoCompletaAccount {
            get {
                return ResourceManager.GetString("SessoCompletaAccount", resourceCulture);
            }
        }
        
        public static string Share {
            get {
                return ResourceManager.GetString("Share", resourceCulture);
            }
        }
        
        public static string ShareLabel1CameraPage {
            get {
                return ResourceManager.GetString("ShareLabel1CameraPage", resourceCulture);
            }
        }
        
        public static string ShareLabel2CameraPage {
            get {
                return ResourceManager.GetString("ShareLabel2CameraPage", resourceCulture);
            }
        }
        
        public static string ShareLabel3CameraPage {
            get {
                return ResourceManager.GetString("ShareLabel3CameraPage", resourceCulture);
            }
        }
        
        public static string SharePhotoFailed {
            get {
                return ResourceManager.GetString("SharePhotoFailed", resourceCulture);
            }
        }
        
        public static string ShareStory {
            get {
                return ResourceManager.GetString("ShareStory", resourceCulture);
            }
        }
        
        public static string SignUp {
            get {
                return ResourceManager.GetString("SignUp", resourceCulture);
            }
        }
        
        public static string Sits {
            get {
                return ResourceManager.GetString("Sits", resourceCulture);
            }
        }
        
        public static string Skip {
            get {
                return ResourceManager.GetString("Skip", resourceCulture);
            }
        }
        
        public static string StandardGift {
            get {
                return ResourceManager.GetString("StandardGift", resourceCulture);
            }
        }
        
        public static string StartTime {
            get {
                return ResourceManager.GetString("StartTime", resourceCulture);
            }
        }
        
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        public static string StoriesClientiRistoratoreTutorial {
            get {
                return ResourceManager.GetString("StoriesClientiRistoratoreTutorial", resourceCulture);
            }
        }
        
        public static string SuccessfulRegistration {
            get {
                return ResourceManager.GetString("SuccessfulRegistration", resourceCulture);
            }
        }
        
        public static string SuccessfulReservation {
            get {
                return ResourceManager.GetString("SuccessfulReservation", resourceCulture);
            }
        }
        
        public static string Sunday {
            get {
                return ResourceManager.GetString("Sunday", resourceCulture);
            }
        }
        
        public static string Sushi {
            get {
                return ResourceManager.GetString("Sushi", resourceCulture);
            }
        }
        
        public static string SwipeLocaleStoriesTutorial {
            get {
                return ResourceManager.GetString("SwipeLocaleStoriesTutorial", resourceCulture);
            }
        }
        
        public static string SwipeUserStoriesTutorial {
            get {
                return ResourceManager.GetString("SwipeUserStoriesTutorial", resourceCulture);
            }
        }
        
        public static string TagLocaleExample {
            get {
                return ResourceManager.GetString("TagLocaleExample", resourceCulture);
            }
        }
        
        public static string TakeAwayDiscounts {
            get {
                return ResourceManager.GetString("TakeAwayDiscounts", resourceCulture);
            }
        }
        
        public static string TakeAwayDiscountsTutorial1 {
            get {
                return ResourceManager.GetString("TakeAwayDiscountsTutorial1", resourceCulture);
            }
        }
        
        public static string TakeAwayDiscountsTutorial2 {
            get {
                return ResourceManager.GetString("TakeAwayDiscountsTutorial2", resourceCulture);
            }
        }
        
        public static string TakeAwayDiscountsTutorial3 {
            get {
                return ResourceManager.GetString("TakeAwayDiscountsTutorial3", resourceCulture);
            }
        }
        
        public static string TakeAwayDiscountsTutorial4 {
            get {
                return ResourceManager.GetString("TakeAwayDiscountsTutorial4", resourceCulture);
            }
        }
        
        public static string TakePic {
            get {
                return ResourceManager.GetString("TakePic", resourceCulture);
            }
        }
        
        public static string TermsConditions {
            get {
                return ResourceManager.GetString("TermsConditions", resourceCulture);
            }
        }
        
        public static string TermsConditions1Label {
            get {
                return ResourceManager.GetString("TermsConditions1Label", resourceCulture);
            }
        }
        
        public static string TermsConditions2Label {
            get {
                return ResourceManager.GetString("TermsConditions2Label", resourceCulture);
            }
        }
        
        public static string Thursday {
            get {
                return ResourceManager.GetString("Thursday", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string TimeTravelerError {
            get {
                return ResourceManager.GetString("TimeTravelerError", resourceCulture);
            }
        }
        
        public static string TipoPastoError {
            get {
                return ResourceManager.GetString("TipoPastoError", resourceCulture);
            }
        }
        
        public static string Trattoria {
            get {
                return ResourceManager.GetString("Trattoria", resourceCulture);
            }
        }
        
        public static string TryAgain {
            get {
                return ResourceManager.GetString("TryAgain", resourceCulture);
            }
        }
        
        public static string Tuesday {
            get {
                return ResourceManager.GetString("Tuesday", resourceCulture);
            }
        }
        
        public static string Tutorial {
            get {
                return ResourceManager.GetString("Tutorial", resourceCulture);
            }
        }
        
        public static string Understood {
            get {
                return ResourceManager.GetString("Understood", resourceCulture);
            }
        }
        
        public static string Undo {
            get {
                return ResourceManager.GetString("Undo", resourceCulture);
            }
        }
        
        public static string UndoReservation {
            get {
                return ResourceManager.GetString("UndoReservation", resourceCulture);
            }
        }
        
        public static string UndoReservationRequest {
            get {
                return ResourceManager.GetString("UndoReservationRequest", resourceCulture);
            }
        }
        
        public static string Update {
            get {
                return ResourceManager.GetString("Update", resourceCulture);
            }
        }
        
        public static string UsernameAndDateError {
            get {
                return ResourceManager.GetString("UsernameAndDateError", resourceCulture);
            }
        }
        
        public static string UsernameCompletaAccount {
            get {
                return ResourceManager.GetString("UsernameCompletaAccount", resourceCulture);
            }
        }
        
        public static string UsernameError {
            get {
                return ResourceManager.GetString("UsernameError", resourceCulture);
            }
        }
        
        public static string WaitForLocaleValidation {
            get {
                return ResourceManager.GetString("WaitForLocaleValidation", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string Wednesday {
            get {
                return ResourceManager.GetString("Wednesday", resourceCulture);
            }
        }
        
        public static string Welcome {
            get {
                return ResourceManager.GetString("Welcome", resourceCulture);
            }
        }
        
        public static string WhatTime {
            get {
                return ResourceManager.GetString("WhatTime", resourceCulture);
            }
        }
        
        public static string WhichLocale {
            get {
                return ResourceManager.GetString("WhichLocale", resourceCulture);
            }
        }
        
        public static string WhichPasto {
            get {
                return ResourceManager.GetString("WhichPasto", resourceCulture);
            }
        }
        
        public static string WrongCredentialsError {
            get {
                return ResourceManager.GetString("WrongCredentialsError", resourceCulture);
            }
        }
        
        public static string WrongMailError {
            get {
                return ResourceManager.GetString("WrongMailError", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        public static string YourDiscounts {
            get {
                return ResourceManager.GetString("YourDiscounts", resourceCulture);
            }
        }
        
        public static string YourFavourites {
            get {
                return ResourceManager.GetString("YourFavourites", resourceCulture);
            }
        }
        
        public static string YourLocale {
            get {
                return ResourceManager.GetString("YourLocale", resourceCulture);
            }
        }
        
        public static string YourPhotos {
            get {
                return ResourceManager.GetString("YourPhotos", resourceCulture);
            }
        }
    }
}
