using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace FTM.Media.Views
{
    [ToolboxItem(false)]
    /// \class    Magifier
    public class Magifier : Panel
    {
        /// Required designer variable.
        private Container components = null;
        public int XOffset = 1;
        public int YOffset = 1;
        // This is the factor at which the image will be zoomed. If MagnificationFactor=100 then the magnified part of the 
        // image will be equal to the radius of the magifier. 
        public int MagnificationFactor = 100;
        // These are Mose related values not related to MouseMove event. So we need this.
        int MouseLeft;
        int MouseTop;
        // A flag to tell you if the mouse button is down. We have handle the events MouseDown/ MouseUp/ MouseMove
        // We will make sure the MouseMove event does not get triggered when the mouse button is not down.
        bool isMouseDown = false;
        PictureBox parentPictureBox;
        public Magifier(PictureBox pictureBoxParent)
        {
            InitializeComponent();
            // Initialize the reference to the picutre box that holds the original image which we want to magify.
            parentPictureBox = pictureBoxParent;
            // initializes the size of the panel to be draw which act as a magifier
            this.Width = 150;
            this.Height = 150;
        }
        /// Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x20;
                return cp;
            }
        }
        private void InitializeComponent()
        {
            this.Name = "Magifier";
            // We need to handle all three mouse events.
            this.MouseDown += new MouseEventHandler(this.Magnifier_MouseDown);
            this.MouseMove += new MouseEventHandler(this.Magnifier_MouseMove);
            this.MouseUp += new MouseEventHandler(this.Magnifier_MouseUp);
        }

        // This is the overriden method of the Panel class. This we need to paint our zoomed image. Often we handle the Paint event.
        // But here we need to override the OnPaintBackgroung method of the Panel class
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            pevent.Graphics.DrawImage(parentPictureBox.Image, new Rectangle(0, 0, this.Width, this.Height), MouseLeft, MouseTop, this.Width - MagnificationFactor, this.Height - MagnificationFactor, GraphicsUnit.Pixel);
        }
        public void Magnifier_MouseMove(object sender, MouseEventArgs e)
        {
            // If the mouse is down only then make the location of the magifier panel such that when it is painted with image in the OnPaintBackground method
            // only the portion within the magnifier panel is magified.
            if (isMouseDown)
            {
                MouseLeft = parentPictureBox.PointToClient(Control.MousePosition).X;
                MouseTop = parentPictureBox.PointToClient(Control.MousePosition).Y;
                this.Left = e.X - this.Width / 2;
                this.Top = e.Y - this.Height / 2;
                // this will make sure that the OnPaintBackground method is called and the magified image at that particular location is drawn.
                parentPictureBox.Parent.Refresh();
            }
        }

        public void Magnifier_MouseDown(object sender, MouseEventArgs e)
        {
            // If the mouse goes down the make all other appropriate arrangements. Here they are very simple.
            // Make sure this.Left and this.Top code exists here as well.    
            MouseLeft = parentPictureBox.PointToClient(Control.MousePosition).X;
            MouseTop = parentPictureBox.PointToClient(Control.MousePosition).Y;
            this.Left = e.X - this.Width / 2;
            this.Top = e.Y - this.Height / 2;
            isMouseDown = true;
            this.Visible = true;
        }
        public void Magnifier_MouseUp(object sender, MouseEventArgs e)
        {
            // make all other appropriate arrangements. Here they are very simple.
            isMouseDown = false;
            this.Refresh();
        }
    }

}
