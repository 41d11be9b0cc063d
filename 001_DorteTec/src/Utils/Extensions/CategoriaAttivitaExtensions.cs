/*
 * Gives the name of the CATEGORIA_ATTIVITA member, as returned by ToString.
 */
using DorteTec.Database.Model;

namespace DorteTec.Utils.Extensions
{
    public static class CategoriaAttivitaExtensions
    {
        public static string Stringify(this CATEGORIA_ATTIVITA categoria)
        {
            return categoria.ToString();
        }

       

    }
}
