/*
 * Model-building extensions that declare seed data. Seed adds nothing, while SeedOrgs gives Entity
 * Framework one Organizations row with key 1, which generated migrations then insert.
 */
using Microsoft.EntityFrameworkCore;
using Velviria.Models.Org.Entities;


namespace Velviria.Libs.Data
{


    public static class SeedExtension
    {
        public static void Seed(this ModelBuilder modelBuilder)
        {
        }

        public static void SeedOrgs(this ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Organizations>().HasData(new Organizations[]
            {
                new Organizations{Id=1,Name="نمونه",DbName="Velviria"},
            });
        }
    }
}
