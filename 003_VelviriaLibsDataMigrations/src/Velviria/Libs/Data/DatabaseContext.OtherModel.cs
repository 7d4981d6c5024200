/*
 * Entity Framework Core context that maps person, main, commodity and finance entities to tables.
 * Each DbSet property exposes one table, and OnModelCreating adds keys and relationships on top of
 * convention mapping. In each one-to-one link, the dependent side is named explicitly. The
 * settings-to-sale link is the one the settings_sale_mali migration adds to the schema.
 */
using Velviria.Libs.Data.Entities;
using Velviria.Models.Entities;
using Velviria.Models.Entities.Commodity;
using Velviria.Models.Entities.Finance;
using Velviria.Models.Entities.Main;
using Velviria.Models.Entities.Person;
using Velviria.Models.Org.Entities;
using Velviria.Models.Org.Entities.Mali;
using Microsoft.EntityFrameworkCore;
using System.Reflection.Emit;

namespace Velviria.Libs.Data;

public class DatabaseContext : DbContext
{
    #region Person
    /// <summary>
    /// DbContext fills DbSet properties that have public setters when the context is constructed,
    /// so these are set despite the nullable type.
    /// </summary>
    public DbSet<MainGender>? MainGenders { get; set; }
    public DbSet<PersonModel>? MainPerson { get; set; }
    #endregion
    #region Main
    public DbSet<MainCategory>? MainCategories { get; set; }
    public DbSet<MainCountry>? MainCountry { get; set; }
    public DbSet<MainUnitSubject>? MainUnitSubjects { get; set; }
    public DbSet<MainArchive>? MainArchives { get; set; }
    public DbSet<MainSettings>? MainSettings { get; set; }
    public DbSet<MainSaleMali>? MainSaleMali { get; set; }
    #endregion
    #region Commodity
    public DbSet<CommodityParty>? CommodityParties { get; set; }
    public DbSet<CommodityBrand>? CommodityBrands { get; set; }
    #endregion
    #region Finance -----------------------------------------
    public DbSet<AccFiscalYear>? AccFiscalYears { get; set; }
    public DbSet<AccOperationSubject>? AccOperationSubject { get; set; }
    public DbSet<MaliFinanceIndicator>? AccFinancialIndicatos { get; set; }
    public DbSet<MaliGroup>? MaliGroups { get; set; }
    public DbSet<MaliSubGroup>? MaliSubGroups { get; set; }
    #endregion

    /// <summary>
    /// Provider and connection settings come only from the supplied options, which are passed
    /// straight to DbContext.
    /// </summary>
    public DatabaseContext(DbContextOptions<DatabaseContext> options) : base(options)
    {
    }

    #region Model Main
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        #region PersonModel
        // The anonymous type wraps a single property, so the key is the Id column alone, not a
        // composite key.
        modelBuilder.Entity<PersonModel>().HasKey(x => new { x.Id });
        #endregion
        #region MainOrganization
        modelBuilder.Entity<MainOrganization>().HasKey(x => new { x.Id });
        // Configuring MainOrganization here puts it in the model even though no DbSet exposes it;
        // each organization points to one person through PersonId.
        modelBuilder.Entity<MainOrganization>()
            .HasOne(e => e.Person)
            .WithMany(e => e.Organizations)
            .HasForeignKey(x => x.PersonId);
        #endregion
        #region CommodityParty
        modelBuilder.Entity<CommodityParty>()
            .HasOne(e => e.Brand)
            .WithMany(e => e.Parties)
            .HasForeignKey(x => x.BrandId);
        modelBuilder.Entity<CommodityParty>()
            .HasOne(e => e.Subject)
            .WithMany(e => e.Parties)
            .HasForeignKey(x => x.SubjectId);
        // For a one-to-one link EF Core cannot infer which end holds the key, so the type argument
        // makes CommodityParty the dependent side carrying WarehouseDocId.
        modelBuilder.Entity<CommodityParty>()
            .HasOne(e => e.WarehouseDoc)
            .WithOne(e => e.Party)
            .HasForeignKey<CommodityParty>(x => x.WarehouseDocId);
        #endregion
        #region AccOperationSubject
        modelBuilder.Entity<AccOperationSubject>()
            .HasOne(e => e.FiscalYear)
            .WithMany(e => e.OperationSubjects)
            .HasForeignKey(x => x.FiscalYearId);
        modelBuilder.Entity<AccOperationSubject>()
            .HasOne(e => e.OperationType)
            .WithMany(e => e.OperationSubjects)
            .HasForeignKey(x => x.OperationTypeId);
        modelBuilder.Entity<AccOperationSubject>()
            .HasOne(e => e.Operation)
            .WithMany(e => e.OperationSubjects)
            .HasForeignKey(x => x.OperationId);
        #endregion
        #region MaliSubGroup
        // Groups, subgroups and indicators form two levels: a group has many subgroups, and each
        // subgroup has many indicators.
        modelBuilder.Entity<MaliSubGroup>()
            .HasOne(e => e.Group)
            .WithMany(e => e.SubGroups)
            .HasForeignKey(x => x.GroupId);
        #endregion
        #region MaliFinanceIndicator
        modelBuilder.Entity<MaliFinanceIndicator>()
            .HasOne(e => e.SubGroup)
            .WithMany(e => e.Indicators)
            .HasForeignKey(x => x.SubGroupId);
        #endregion
        #region MainSaleMali
        // MainSettings carries SaleMaliId, so settings is the dependent side of this one-to-one
        // link.
        modelBuilder.Entity<MainSettings>()
            .HasOne(e => e.SaleMali)
            .WithOne(e => e.Settings)
            .HasForeignKey<MainSettings>(x => x.SaleMaliId);
        #endregion
    }
    #endregion
}
