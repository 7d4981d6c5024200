using Microsoft.EntityFrameworkCore;

namespace Velviria.Libs.DigiScale.Data.Models;

// The scale software's own database.
public class MizanNetContext : DbContext
{
    public MizanNetContext(DbContextOptions<MizanNetContext> options) : base(options)
    {
    }

    public virtual DbSet<MizanNetScale> MizanNetScales { get; set; }

    public virtual DbSet<MizanNetCommand> MizanNetCommands { get; set; }

    public virtual DbSet<MizanNetTotal> MizanNetTotals { get; set; }

    public virtual DbSet<MizanNetDetail> MizanNetDetails { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<MizanNetScale>().HasKey(a => a.ScaleId);
        modelBuilder.Entity<MizanNetCommand>().HasKey(a => a.CommandId);
        modelBuilder.Entity<MizanNetCommand>().HasOne(a => a.Scale).WithMany(a => a.MizanNetCommands).HasForeignKey(a => a.ScaleId);
        modelBuilder.Entity<MizanNetTotal>().HasKey(a => a.TotalId);
        modelBuilder.Entity<MizanNetTotal>().HasOne(a => a.Scale).WithMany(a => a.MizanNetTotals).HasForeignKey(a => a.ScaleId);
        modelBuilder.Entity<MizanNetDetail>().HasKey(a => a.DetailId);
        modelBuilder.Entity<MizanNetDetail>().HasOne(a => a.Total).WithMany(a => a.MizanNetDetails).HasForeignKey(a => a.TotalId);
    }
}
