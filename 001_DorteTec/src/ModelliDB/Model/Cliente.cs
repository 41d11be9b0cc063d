/*
 * Customer record holding account fields and personal fields.
 */
namespace DorteTec.Database.Models
{
    public class Cliente
    {
        /// <summary>
        /// Static and not readonly, so an assignment anywhere changes the value for every reader.
        /// </summary>
        public static string CLIENTE_CHILD = "Cliente";

        public string Id;
        public string NomeUtente;
        public string Email;
        public string DataNascita;
        public string Sesso;

        public string Nome;
        public string Cognome;

        public Cliente(string id, string nomeUtente, string email, string dataNascita, string sesso, string nome, string cognome)
        {
            this.Id = id;
            this.NomeUtente = nomeUtente;
            this.Email = email;
            this.DataNascita = dataNascita;
            this.Sesso = sesso;
            this.Nome = nome;
            this.Cognome = cognome;
        }

        /// <summary>
        /// Leaves every field null.
        /// </summary>
        public Cliente()
        {

        }
    }
}
