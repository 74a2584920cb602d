/*
 * Declares a text search returning an ObservableCollection of ResBusqueda results.
 */
using System.Collections.ObjectModel;

namespace JalriRio
{
    public interface ILuceneSearchService
    {
        ObservableCollection<ResBusqueda> search(string text, int MoN);
    }
}
