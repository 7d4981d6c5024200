/*
 * Fetches group rows for an id and search word by calling a stored procedure through the temp
 * context.
 */
using Velviria.Libs.Data.Shared;
using Velviria.Models.Dtos;
using Velviria.Models.Enums;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velviria.Modules.Trade.Data.Service
{
    public partial class MojudiService : IMojudiService
    {
     
        public async Task<List<GroupMojudiDto>> GetSahelDetails(int id, string word)
        {
 // FromSqlInterpolated passes id, rahkar, zbarcode and word as SQL parameters in this order, not
 // as literal text.
 var result = await tempcontext.Spgetsaheldetails.FromSqlInterpolated($"spgetsaheldetails {id},{rahkar},{zbarcode},{word}").ToListAsync();
            return result;

        }
   }
}
