CREATE TABLE HX_UPdate (FName nvarchar(255), FNumber bigint, FFile image, FFileSize bigint)
