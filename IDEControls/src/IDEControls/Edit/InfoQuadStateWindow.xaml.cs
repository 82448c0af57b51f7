/*
 * Shows a read-only table of the node keys and current positions of a quad, fiber or vertex
 * element. Each Init overload looks up the element's node keys in collections.Nodes and takes each
 * node's Point. It passes that array to a DisplacementsCurrent routine with the arguments 1 and
 * true. It then writes the returned coordinates into a grid of labels, where the row is the node
 * index and the columns are key, X, Y and Z. Init has to run after construction to fill the
 * labels, and the button only closes the window.
 */
using UtilityLibrary;
using System.Windows;
using System.Windows.Controls;
using ModelLibrary;
using CommonIDEControls;

namespace IDEcontrols.Edit
{
    /// <summary>
    /// Interaction logic for InfoQuadStateWindow.xaml
    /// </summary>
    public partial class InfoQuadStateWindow : Window
    {
        public InfoQuadStateWindow()
        {
            this.InitializeComponent();
            Icon = ResourcesManager.ImageHelper.Icon;
        }

        public void Init(ref Collections collections, Objects.Quad q)
        {
            ShowInTaskbar = false;

            // Four slots for the corner points, in NodeKeys order, so row n of the grid always
            // shows node n.
            Microsoft.Xna.Framework.Vector3[] pt = new Microsoft.Xna.Framework.Vector3[4];

            for (int i = 0; i < 4; i++)
                pt[i] = collections.Nodes.Get(q.NodeKeys[i]).GetAs<Objects.Node>().Point;

            // The array is replaced by the returned one, so the labels show the points as
            // DisplacementsCurrent returns them rather than the stored node Points.
            pt = q.DisplacementsCurrent(1, pt, true);

            this.label11.Content = q.NodeKeys[0].ToString();
            this.label12.Content = pt[0].X.ToString();
            this.label13.Content = pt[0].Y.ToString();
            this.label14.Content = pt[0].Z.ToString();

            this.label21.Content = q.NodeKeys[1].ToString();
            this.label22.Content = pt[1].X.ToString();
            this.label23.Content = pt[1].Y.ToString();
            this.label24.Content = pt[1].Z.ToString();

            this.label31.Content = q.NodeKeys[2].ToString();
            this.label32.Content = pt[2].X.ToString();
            this.label33.Content = pt[2].Y.ToString();
            this.label34.Content = pt[2].Z.ToString();

            this.label41.Content = q.NodeKeys[3].ToString();
            this.label42.Content = pt[3].X.ToString();
            this.label43.Content = pt[3].Y.ToString();
            this.label44.Content = pt[3].Z.ToString();

            // Each call appends to the current title, so calling Init twice on one window would
            // add a second suffix.
            this.Title = this.Title + " - Quad " + q.Name;
            labelUUU.Content = "";
        }

        public void Init(ref Collections collections, Objects.Fiber f)
        {
            Microsoft.Xna.Framework.Vector3[] pt = new Microsoft.Xna.Framework.Vector3[4];

            for (int i = 0; i < 4; i++)
                pt[i] = collections.Nodes.Get(f.NodeKeys[i]).GetAs<Objects.Node>().Point;

            // Same processing as the quad overload; only the element type and the title suffix
            // differ.
            pt = f.DisplacementsCurrent(1, pt, true);

            this.label11.Content = f.NodeKeys[0].ToString();
            this.label12.Content = pt[0].X.ToString();
            this.label13.Content = pt[0].Y.ToString();
            this.label14.Content = pt[0].Z.ToString();

            this.label21.Content = f.NodeKeys[1].ToString();
            this.label22.Content = pt[1].X.ToString();
            this.label23.Content = pt[1].Y.ToString();
            this.label24.Content = pt[1].Z.ToString();

            this.label31.Content = f.NodeKeys[2].ToString();
            this.label32.Content = pt[2].X.ToString();
            this.label33.Content = pt[2].Y.ToString();
            this.label34.Content = pt[2].Z.ToString();

            this.label41.Content = f.NodeKeys[3].ToString();
            this.label42.Content = pt[3].X.ToString();
            this.label43.Content = pt[3].Y.ToString();
            this.label44.Content = pt[3].Z.ToString();

            this.Title = this.Title + " - Fiber " + f.Name;
            labelUUU.Content = "";
        }

        public void Init(ref Collections collections, Objects.Vertex v)
        {
            Microsoft.Xna.Framework.Vector3[] pt = new Microsoft.Xna.Framework.Vector3[4];

            // A vertex has three nodes, so pt[3] is left as the default zero vector when the array
            // is passed on.
            for (int i = 0; i < 3; i++)
                pt[i] = collections.Nodes.Get(v.NodeKeys[i]).GetAs<Objects.Node>().Point;

            // The vertex routine takes the node count 3 as an extra argument, and only rows 0 to 2
            // of its result are displayed.
            pt = ModelManagement.ComputationalElementsOperations.VertexOperations.DisplacementsCurrent(v, 1, pt, true, 3);

            this.label11.Content = v.NodeKeys[0].ToString();
            this.label12.Content = pt[0].X.ToString();
            this.label13.Content = pt[0].Y.ToString();
            this.label14.Content = pt[0].Z.ToString();

            this.label21.Content = v.NodeKeys[1].ToString();
            this.label22.Content = pt[1].X.ToString();
            this.label23.Content = pt[1].Y.ToString();
            this.label24.Content = pt[1].Z.ToString();

            this.label31.Content = v.NodeKeys[2].ToString();
            this.label32.Content = pt[2].X.ToString();
            this.label33.Content = pt[2].Y.ToString();
            this.label34.Content = pt[2].Z.ToString();

            // The fourth row is collapsed rather than left blank, so the grid takes the space of
            // three rows only.
            label41.Visibility = Visibility.Collapsed;
            label42.Visibility = Visibility.Collapsed;
            label43.Visibility = Visibility.Collapsed;
            label44.Visibility = Visibility.Collapsed;

            this.Title = this.Title + " - Vertex " + v.Name;
            labelUUU.Content = "";
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
