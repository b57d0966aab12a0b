namespace SampleSchemaBuilder {

	partial class Form1 {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if ( disposing && ( components != null ) ) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.pivotView1 = new DataDynamics.Analysis.Windows.Forms.PivotView();
			this.unboundDataSource1 = new DataDynamics.Analysis.DataSources.UnboundDataSource();
			this.SuspendLayout();
			// 
			// pivotView1
			// 
			this.pivotView1.BackColor = System.Drawing.SystemColors.Control;
			this.pivotView1.Cursor = System.Windows.Forms.Cursors.Default;
			this.pivotView1.DataSource = null;
			this.pivotView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pivotView1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.pivotView1.Location = new System.Drawing.Point(0, 0);
			this.pivotView1.Name = "pivotView1";
			this.pivotView1.Permissions = new DataDynamics.Analysis.Permissions.StaticPermissions("No permissions");
			this.pivotView1.Size = new System.Drawing.Size(816, 653);
			this.pivotView1.TabIndex = 0;
			// 
			// unboundDataSource1
			// 
			this.unboundDataSource1.CustomSchema = null;
			this.unboundDataSource1.DataSource = null;
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(816, 653);
			this.Controls.Add(this.pivotView1);
			this.Name = "Form1";
			this.Text = "Form1";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);

		}

		#endregion

		private DataDynamics.Analysis.Windows.Forms.PivotView pivotView1;
		private DataDynamics.Analysis.DataSources.UnboundDataSource unboundDataSource1;
	}
}
