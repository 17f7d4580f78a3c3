/*
 * Writes an order sheet as a PDF: a header with a data-matrix code of the label's encoded settings
 * beside a project info table, then the grouped settings, then a disclaimer box. The class acts as
 * the view for a ProjectOverview, which calls back into printGroup and printSetting during print.
 * Both of those add to the shared document, so they only work between its Open and Close inside
 * print. The password found in print is kept in a field and decides whether locked groups get a
 * lock icon.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using lantetra.lib._2dcode;
using lantetra.lib.controller;
using lantetra.lib.ecg_label;
using lantetra.lib.factory;
using lantetra.lib.interfaces;
using lantetra.lib.project;
using lantetra.lib.project_overview;
using System;
using System.Collections.Generic;
using lantetra.lib.exception;
using System.IO;
using exeliqo_utilities = global::_velrobex.lib.utilities;
using lantetra.Properties;

namespace lantetra.lib.order_pdf
{
  class OrderPdf : IProjectOverviewView
  {
    #region [Fields]
    private EcgController _controller = null;
    private ProjectOverview _projectOverview = null;
    private EcgLabel _ecgLabel = null;
    private EcgProject _ecgProject = null;
    /// <summary>
    /// Margins are given in points as left, right, top and bottom; the 100 pt top margin starts
    /// flowing content at 742 on the 842 pt high A4 page, below the logo placed in print.
    /// </summary>
    private Document _doc = new Document(PageSize.A4, 40, 40, 100, 40);
    private Font _font = FontFactory.GetFont("Arial", 12, BaseColor.Black);
    /// <summary>
    /// Filled in print from the device setting, and left empty when the device has no parameter
    /// protection or the value fails validation.
    /// </summary>
    private String _password = String.Empty;
    #endregion

    #region [Constructor]
    public OrderPdf(EcgController pController)
    {
      _controller = pController;
      init();
    }
    #endregion

    #region [Methods]

    private void init()
    {
      _ecgProject = _controller.getEcgProject();

      _projectOverview = new ProjectOverview(_controller);
      if (_projectOverview != null)
      {
        // Registering this object as the view routes the overview's printing into printGroup and
        // printSetting.
        _projectOverview.setProjectOverviewView(this);
      }

      EcgLabelFactory edf = new EcgLabelFactory(_controller);
      _ecgLabel = edf.produceEcgLabel();
    }

    public void print(String pPath)
    {
      if (_ecgLabel != null)
      {
        _2Dcode _2d = new DataMatrixCode();
        // The code is generated before the file is created, so a failing encoder leaves no file
        // behind.
        Image ecgCode = _2d.generate(_ecgLabel.encodeSettings());

        FileStream _fs = new FileStream(pPath, FileMode.Create);
        // iTextSharp needs the writer attached to the document before Open, or nothing reaches the
        // stream.
        PdfWriter _writer = PdfWriter.GetInstance(_doc, _fs);

        String _imagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", "2017_OEM_EXELIQO_4c.jpg");
        Image _image = Image.GetInstance(_imagePath);

        _doc.Open();

        _image.ScaleAbsolute(150f, 28f);
        // Places the logo in the top right corner with a 40 pt gap: x = 595 - 150 - 40 = 405 and y
        // = 842 - 28 - 40 = 774.
        _image.SetAbsolutePosition((PageSize.A4.Width - _image.ScaledWidth - 40), (PageSize.A4.Height - _image.ScaledHeight - 40));
        _doc.Add(_image);

        PdfPTable _tableHeader = new PdfPTable(new float[] { 0.25f, 0.75f });
        _tableHeader.WidthPercentage = 100;
        _tableHeader.DefaultCell.PaddingRight = 10;
        _tableHeader.DefaultCell.Border = 0;
        _tableHeader.AddCell(ecgCode);

        PdfPTable _tableProjectInfo = new PdfPTable(2);
        _tableProjectInfo.WidthPercentage = 100;
        _tableProjectInfo.DefaultCell.Padding = 5;
        _tableProjectInfo.DefaultCell.Border = 0;
        this.addProjectInfo(ref _tableProjectInfo, Resources.text_project_code, _ecgProject.ProjectCode);
        this.addProjectInfo(ref _tableProjectInfo, Resources.text_material_number, _ecgProject.MaterialNumber);
        this.addProjectInfo(ref _tableProjectInfo, Resources.text_fw_version, _ecgProject.FirmwareVersion);
        this.addProjectInfo(ref _tableProjectInfo, Resources.text_ecg_name, _ecgProject.EcgName);
        this.addProjectInfo(ref _tableProjectInfo, Resources.text_order_number, _ecgProject.OrderNumber.ToString());

        if (_controller.hasFeatureParameterProtection())
        {
          List<byte> _passwordPrint = _controller.getSetting(0x03, 0x0B, 0x08).Values;
          // Each non-zero byte becomes one character, so zero padding in the stored value is
          // dropped.
          foreach (byte _character in _passwordPrint)
          {
            char c = (char)_character;
            if (c != 0)
            {
              this._password += c;
            }
          }

          // An empty or invalid password is cleared, which hides both the password row and the
          // lock icons in printGroup.
          if (_password != String.Empty && exeliqo_utilities.Utilities.validateParameterPassword(_password))
          {
            this.addProjectInfo(ref _tableProjectInfo, Resources.text_password, _password);
          }
          else
          {
            this._password = String.Empty;
          }
        }

        _tableHeader.AddCell(_tableProjectInfo);
        _doc.Add(_tableHeader);

        // The overview writes its groups and settings here, between the header and the disclaimer,
        // while the document is still open.
        this._projectOverview.print();
        this.printDisclaimer();

        _doc.Close();
      }
      else
      {
        throw new UnknownEcgLabelException();
      }
    }

    private void addProjectInfo(ref PdfPTable pTable, String pName, String pValue)
    {
      Paragraph _projectInfo = null;

      // Adding the name and then the value fills one row of the two-column table.
      _projectInfo = new Paragraph(pName, _font);
      pTable.AddCell(_projectInfo);

      _projectInfo = new Paragraph(pValue, _font);
      pTable.AddCell(_projectInfo);
    }

    public void printGroup(String pGroupName, Boolean pIsLocked)
    {
      PdfPTable _group = null;
      Paragraph _groupName = null;

      // The lock icon appears only when the group is locked and a valid password was printed in
      // the header.
      if (pIsLocked && _password != String.Empty)
      {
        // A narrow first column holds the 12 pt icon and the wide second column holds the bold
        // group name.
        _group = new PdfPTable(new float[] { 0.05f, 0.95f });

        String _imagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", "locked_black.png");
        Image _lockedImage = Image.GetInstance(_imagePath);
        _lockedImage.ScaleAbsolute(12f, 12f);

        PdfPCell _lockedImageCell = new PdfPCell();
        _lockedImageCell.Border = 0;
        _lockedImageCell.AddElement(_lockedImage);

        _group.AddCell(_lockedImageCell);
      }
      else
      {
        _group = new PdfPTable(1);
      }

      _group.SpacingBefore = 8;
      _group.SpacingAfter = 3;
      _group.DefaultCell.Border = 0;
      _group.DefaultCell.Padding = 0;
      _group.HorizontalAlignment = Element.ALIGN_LEFT;

      _groupName = new Paragraph(pGroupName, FontFactory.GetFont("Arial", 12, Font.BOLD, BaseColor.Black));
      _group.AddCell(_groupName);

      _doc.Add(_group);
    }

    public void printSetting(String pSettingName, String pSettingValue)
    {
      // The relative widths split each row 65 to 35 between the setting name and its value.
      PdfPTable _setting = new PdfPTable(new float[] { 65, 35 });
      _setting.WidthPercentage = 100;
      _setting.DefaultCell.Border = 0;
      _setting.DefaultCell.Padding = 0;
      _setting.DefaultCell.PaddingTop = 3;
      _setting.DefaultCell.PaddingBottom = 3;

      _setting.AddCell(new Paragraph(pSettingName, _font));
      _setting.AddCell(new Paragraph(pSettingValue, _font));
      _doc.Add(_setting);
    }

    private void printDisclaimer()
    {
      PdfPTable _table = new PdfPTable(1);
      _table.WidthPercentage = 100;
      _table.DefaultCell.Border = 0;

      PdfPCell _cell = new PdfPCell();
      _cell.Border = 0;
      _cell.VerticalAlignment = Element.ALIGN_BOTTOM;

      PdfPTable _innerTable = new PdfPTable(1);
      _innerTable.WidthPercentage = 100;

      PdfPCell _innerCell = new PdfPCell();
      _innerCell.UseVariableBorders = true;
      _innerCell.BorderColor = new BaseColor(27, 155, 20);
      _innerCell.BorderWidth = 2;
      _innerCell.Padding = 10;

      Paragraph _text = null;

      _text = new Paragraph("Disclaimer", FontFactory.GetFont("Arial", 10, Font.BOLD, BaseColor.Black));
      _text.SpacingBefore = 3;
      _text.SpacingAfter = 3;
      _innerCell.AddElement(_text);

      // This local 10 pt font hides the 12 pt field of the same name within this method.
      Font _font = FontFactory.GetFont("Arial", 10, Font.NORMAL, BaseColor.Black);

      _text = new Paragraph("By sending this PDF file I confirm I have double checked the configuration and the correctness of the contained parameters.");
      _text.SpacingBefore = 3;
      _text.SpacingAfter = 3;
      _text.Font = _font;
      _innerCell.AddElement(_text);

      _text = new Paragraph("Northwind Lighting Ltd is not responsible for any problems or damages caused by wrong settings included in this file.");
      _text.SpacingBefore = 3;
      _text.SpacingAfter = 3;
      _text.Font = _font;
      _innerCell.AddElement(_text);

      _innerTable.AddCell(_innerCell);
      _cell.AddElement(_innerTable);

      _table.AddCell(_cell);
      // Stretching the last row to the page bottom, together with the cell's bottom alignment,
      // pushes the disclaimer box to the foot of the page.
      _table.ExtendLastRow = true;

      _doc.Add(_table);
    }
    #endregion
  }
}
