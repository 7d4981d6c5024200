/*
 * Shows a surgery report for one doctor in one clinic from a chosen date. Each navigation reloads
 * the clinic and doctor pickers. Refresh queries the repository with the selected clinic, doctor
 * and Date, numbers the rows from 1 and turns each patient image value into a URL. Absolute URIs
 * are kept as they are. Other non-empty values are treated as object keys in a bucket and replaced
 * by presigned URLs valid for five minutes, made by an S3 client built in the constructor.
 * GridExport only raises a change notification named ExportGrid.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Entities;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Data.Repository.Contracts;
using Prism.Commands;
using Prism.Regions;
using Syncfusion.Data.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Velviria.Projects.Solratix.Main.ViewModels;


internal class DoctorSurgeryReportViewModel : Libs.Core.Helpers.ViewModelBase, INavigationAware
{
    /// <summary>
    /// Built once in the constructor; its ServiceURL makes presigned URLs point at the configured
    /// endpoint.
    /// </summary>
    private Amazon.S3.AmazonS3Client amazonS3Client;
    /// <summary>
    /// Bucket that GetPatientImage presigns keys against.
    /// </summary>
    private static string LIARA_BUCKET = "clinic-images";
    private static string LIARA_ACCESS = "YOUR_ACCESS_KEY";
    private static string LIARA_SECRET = "YOUR_SECRET_KEY";
    private static string LIARA_ENDPOINT = "https://storage.iran.liara.space";

    private DoctorDto doctor;
    private AkClinics clinic;
    private readonly ISolratixRepo repo;
    private bool isBusy;

    public bool IsBusy
    {
        get { return isBusy; }
        set { SetProperty(ref isBusy, value); }
    }

    public ObservableCollection<AkClinics> Clinics { get; set; }
        = new();
    public ObservableCollection<DoctorDto> Doctors { get; set; }
        = new();
    public ObservableCollection<DoctorSurgeryReportDto> Result { get; set; }
        = new();

    public AkClinics Clinic
    {
        get { return clinic; }
        set { SetProperty(ref clinic, value); }
    }

    public DoctorDto Doctor
    {
        get { return doctor; }
        set { SetProperty(ref doctor, value); }
    }

    public DelegateCommand RefreshCommand { get; set; }
    public DelegateCommand GridExportCommand { get; set; }

    /// <summary>
    /// Passed as FromTime in the report query; a plain auto-property set to the time of
    /// construction, raising no change notification.
    /// </summary>
    public DateTime Date { get; set; }
        = DateTime.Now;

    public DoctorSurgeryReportViewModel(ISolratixRepo repo)
    {
        Title = "گزارش جراحی پزشک";
        this.repo = repo;
        RefreshCommand = new(Refresh);
        GridExportCommand = new(GridExport);

        var config = new Amazon.S3.AmazonS3Config()
        {
            RegionEndpoint = Amazon.RegionEndpoint.USEast1,
            ServiceURL = LIARA_ENDPOINT
        };
        amazonS3Client = new(LIARA_ACCESS, LIARA_SECRET, config);
    }

    private void GridExport()
    {
        // ExportGrid matches no property of this class; the export is left to whatever listens for
        // that name.
        RaisePropertyChanged("ExportGrid");
    }

    private async void Refresh()
    {
        // Without both a clinic and a doctor selected, Refresh does nothing and the previous
        // Result rows stay.
        if (Clinic == null ||
            Doctor == null)
            return;

        var result = await repo.GetDoctorSurgeryReport(new()
        {
            FromTime = Date,
            ClinicId = Clinic.Id,
            DoctorId = Doctor.Doctor.Id
        });

        result.ForEach(a =>
        {
            // IndexOf gives a 1-based number, so the third item gets Row 3.
            a.Row = result.IndexOf(a) + 1;
            // An empty value gives HasImage false and stays empty. An absolute URI is kept. A bare
            // key such as scans/12.jpg becomes a presigned URL.
            a.PatientImage = GetPatientImage(a.PatientImage, out var hasImage);
            a.HasImage = hasImage;
        });

        // Cleared only after the query returns, so old rows stay visible until the new report is
        // ready.
        Result.Clear();
        Result.AddRange(result);
    }

    private string GetPatientImage(string patientImage, out bool hasImage)
    {
        if (string.IsNullOrEmpty(patientImage))
        {
            hasImage = false;
            return patientImage;
        }

        hasImage = true;
        // Any value that parses as an absolute URI is returned unchanged and is not presigned.
        if (Uri.TryCreate(patientImage, UriKind.Absolute, out _))
        {
            return patientImage;
        }

        var request = new Amazon.S3.Model.GetPreSignedUrlRequest
        {
            BucketName = LIARA_BUCKET,
            Key = patientImage,
            Expires = DateTime.UtcNow.Add(TimeSpan.FromMinutes(5))
        };
        return amazonS3Client.GetPreSignedURL(request);
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
      => true;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Runs on every navigation and replaces the clinics and doctors with a fresh load.
        var clinics = await repo.GetClinics();
        Clinics.Clear();
        Clinics.AddRange(clinics);
        var doctors = await repo.GetFullDoctors();
        Doctors.Clear();
        Doctors.AddRange(doctors);
    }
}
