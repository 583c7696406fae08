using System.Windows.Forms;
using System.Data.SQLite;

namespace Obvavan
{
    /// <summary>
    /// Делегат для вызова формы ввода параметров
    /// </summary>
    public delegate void DelegateDoParam();

    /// <summary>
    /// Делегат для вызова остальных форм
    /// </summary>
    public delegate void DelegateYO();
}
