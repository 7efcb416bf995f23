using GVM.Views;
namespace GVM.DebugWindow.Views
{
    partial class IncidencesView
    {
        /// <summary> 
        /// Variable del diseñador necesaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Limpiar los recursos que se estén usando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben eliminar; false en caso contrario, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de componentes

        /// <summary> 
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.warningsButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.errorsButton = new System.Windows.Forms.ToolStripButton();
            this.table = new GVM.Views.IncidencesList();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.warningsButton,
            this.toolStripSeparator1,
            this.errorsButton});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(404, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip1";
            // 
            // warningsButton
            // 
            this.warningsButton.Image = global::GVM.Properties.Resources.BigWarning;
            this.warningsButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.warningsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.warningsButton.Name = "warningsButton";
            this.warningsButton.Size = new System.Drawing.Size(72, 22);
            this.warningsButton.Text = "Warnings";
            this.warningsButton.ToolTipText = "Número de instrucciones que han generado Warnings";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // errorsButton
            // 
            this.errorsButton.Image = global::GVM.Properties.Resources.FinishWithError;
            this.errorsButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.errorsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.errorsButton.Name = "errorsButton";
            this.errorsButton.Size = new System.Drawing.Size(60, 22);
            this.errorsButton.Text = "Errores";
            this.errorsButton.ToolTipText = "Número de Errores";
            // 
            // table
            // 
            this.table.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.table.Dock = System.Windows.Forms.DockStyle.Fill;
            this.table.FullRowSelect = true;
            this.table.GridLines = true;
            this.table.Location = new System.Drawing.Point(0, 25);
            this.table.MultiSelect = false;
            this.table.Name = "table";
            this.table.Size = new System.Drawing.Size(404, 125);
            this.table.TabIndex = 1;
            this.table.UseCompatibleStateImageBehavior = false;
            this.table.View = System.Windows.Forms.View.Details;
            // 
            // IncidencesView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.table);
            this.Controls.Add(this.toolStrip);
            this.Name = "IncidencesView";
            this.Size = new System.Drawing.Size(404, 150);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.ToolStrip toolStrip;
        private IncidencesList table;
        private System.Windows.Forms.ToolStripButton warningsButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton errorsButton;
    }
}
