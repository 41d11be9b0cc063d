/*
 * Declares the venue-search controller: text search, more results, the map and the filter panel.
 * It has one entry point per filter kind, each taking an enum from the database model (meal,
 * cuisine, activity category), plus ClearFilters.
 */
using System;
using DorteTec.Database.Model;

namespace DorteTec.Controller.Interfaces
{
    /// <summary>Venue search, filters and map (ClienteLocaliPage, TeamClienteLocaliPage).</summary>
    public interface IClienteLocaliController
    {
        void Init();
        void Search(string text);
        void VediAltri();
        void MapIconClicked();
        void ToMap(object sender, EventArgs e);
        void FiltersButtonClicked(object sender, EventArgs e);
        void ClearFilters();
        void IdeePasto(TIPO_PASTO tipoPasto);
        void Cucina(TIPO_CUCINA tipoCucina);
        void Categoria(CATEGORIA_ATTIVITA categoriaAttivita);
        void OnBackPressed();
    }
}
