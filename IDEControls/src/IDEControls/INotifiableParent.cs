using System.Windows;

namespace IDEcontrols
{
    /// <summary>
    /// Lets a child ask its panel to add an element; the return value is the child's index in
    /// Children.
    /// </summary>
    public interface INotifiableParent
    {
        /// <summary>
        /// Aggiunge un figlio a questo panel
        /// </summary>
        /// <param name="child"></param>
        /// <returns>L'indice del figlio nella collezione this.Children</returns>
        int AddChild(UIElement child);
    }
}
